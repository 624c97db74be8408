using SQLite;
using System;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta le ore di lavoro impiegate nella gestione delle risposte di un controllo.
    /// </summary>
    [Table("AuditOreLavorate")]
    [Shared.Attributes.TableReplicationAttribute(Replicate = true)]
    public class AuditOreLavorate : AuditBaseTable
    {
        #region Proprietà

        /// <summary>
        /// Giorno di lavoro.
        /// </summary>
        [NotNull]
        public DateTime GiornoLavoro { get; set; }

        /// <summary>
        /// Secondi di lavoro.
        /// </summary>
        [NotNull]
        public int SecondiLavoro { get; set; }

        /// <summary>
        /// Pagina di lavoro.
        /// </summary>
        [NotNull]
        public string Pagina { get; set; }

        #endregion
    }
}
