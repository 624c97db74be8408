using System;

namespace AuditManager.Shared.Attributes
{
    /// <summary>
    /// Marks a table class that the local database builds and replicates. SQLiteDatabase reads
    /// Replicate by reflection as the first named argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableReplicationAttribute : Attribute
    {
        public bool Replicate { get; set; }
    }

    /// <summary>
    /// Marks a Sync property; Exclude = true means it is not a table flag.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcludeAttribute : Attribute
    {
        public bool Exclude { get; set; }
    }
}
