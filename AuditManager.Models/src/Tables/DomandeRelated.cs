using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Relation between two questions; each flag chooses which data the pair shares.
    /// </summary>
    [Table("DomandeRelated")]
    [TableReplication(Replicate = true)]
    public class DomandeRelated : BaseTable
    {
        [Unique] [NotNull] public int IdDomandaRelated { get; set; }
        [NotNull] public int IdDomandaFirst { get; set; }
        [NotNull] public int IdDomandaSecond { get; set; }
        /// <summary>
        /// IdDomandaFirst ha risposte comuni con IdDomandaSecond
        /// </summary>
        [NotNull] public bool Risposte { get; set; }
        /// <summary>
        /// IdDomandaFirst ha allegati comuni con IdDomandaSecond
        /// </summary>
        [NotNull] public bool Allegati { get; set; }
        /// <summary>
        /// IdDomandaFirst ha NC comuni con IdDomandaSecond
        /// </summary>
        [NotNull] public bool NC { get; set; }
        /// <summary>
        /// IdDomandaFirst ha note comuni con IdDomandaSecond
        /// </summary>
        [NotNull] public bool Note { get; set; }
        /// <summary>
        /// IdDomandaFirst ha allegati NC comuni con IdDomandaSecond
        /// </summary>
        [NotNull] public bool AllegatiNC { get; set; }
        /// <summary>
        /// IdDomandaFirst ha gestione NC comune con IdDomandaSecond
        /// </summary>
        [NotNull] public bool GestioneNC { get; set; }
    }
}
