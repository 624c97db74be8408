using SQLite;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta i motivi di una determinata risposta in un controllo.
    /// </summary>
    [Table("AuditMotivi")]
    [Shared.Attributes.TableReplicationAttribute(Replicate = true)]
    public class AuditMotivi : Motivazioni
    {
        #region Proprietà

        /// <summary>
        /// Identificativo univoco del Controllo.
        /// </summary>
        [NotNull]
        public int IdAudit { get; set; }

        #endregion

        /// <summary>
        /// AuditMotivi adds only the audit id to the inherited reason fields, scoping each reason
        /// to one audit.
        /// </summary>
        public AuditMotivi() { }
    }
}
