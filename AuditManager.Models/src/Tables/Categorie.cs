/*
 * Maps one row of the replicated Categorie table. The code and description setters HTML-decode
 * their input, and both columns are indexed along with IdTipoAudit for lookups. ImmagineScaricata
 * is the only property here that raises a change notification through the inherited
 * OnPropertyChanged, so views bound to it can react when the flag changes.
 */
using System;
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;
using Newtonsoft.Json;

namespace AuditManager.Models.Tables
{
    [Table("Categorie")]
    [TableReplication(Replicate = true)]
    public class Categorie : BaseTable
    {
        private string _CodCategoria;
        private string _DescCategoria;
        private bool immagineScaricata;

        [NotNull] public int IdCategoria { get; set; }
        [Indexed] public string CodCategoria { get { return _CodCategoria; } set { _CodCategoria = WebUtility.HtmlDecode(value); } }
        [Indexed] public string DescCategoria { get { return _DescCategoria; } set { _DescCategoria = WebUtility.HtmlDecode(value); } }
        public string Immagine { get; set; }

        /// <summary>
        /// true= Task eseguiti anche con stato finale ma non modificabili
        /// </summary>
        public Boolean Readonly { get; set; }

        [Indexed] public int IdTipoAudit { get; set; }

        public bool ImmagineScaricata
        {
            get
            {
                return immagineScaricata;
            }
            set
            {
                immagineScaricata = value;
                // The string must match the property name exactly, or listeners for
                // ImmagineScaricata will not refresh; it is raised on every set, even when the
                // value is unchanged.
                OnPropertyChanged("ImmagineScaricata");
            }
        }
    }
}
