/*
 * Maps the replicated ParametriGlobali table as a keyed parameter store. IdParametro and
 * DescParametro are each unique. Each row offers nullable value slots for string, int, double,
 * bool and date, so a parameter can fill only the slot that matches its type.
 */
using System;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("ParametriGlobali")]
    [TableReplication(Replicate = true)]
    public class ParametriGlobali : BaseTable
    {
        [Unique][NotNull] public int IdParametro { get; set; }
        [Unique][NotNull] public string DescParametro { get; set; }
        public string ValoreParametroString { get; set; }
        public int? ValoreParametroInt { get; set; }
        public double? ValoreParametroFloat { get; set; }
        public bool? ValoreParametroBool { get; set; }
        public DateTime? ValoreParametroDate { get; set; }
    }
}
