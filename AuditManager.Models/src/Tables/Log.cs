/*
 * Maps the replicated Log table: the operation, when it happened, the user and device, whether it
 * succeeded, and any exception message. Only Operazione is HTML-decoded on assignment; the others,
 * including ExceptionMessage, are stored exactly as given.
 */
using System;
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    [Table("Log")]
    [TableReplication(Replicate = true)]
    public class Log : BaseTable
    {
        private string _Operazione;

        public string Operazione
        {
            get
            {
                return this._Operazione;
            }
            set
            {
                this._Operazione = WebUtility.HtmlDecode(value);
            }
        }

        /// <summary>
        /// This is a non-nullable DateTime, so a Log whose time is never set holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DataOperazione
        {
            get;
            set;
        }

        public string UtenteOperazione
        {
            get;
            set;
        }

        public string DeviceOperazione
        {
            get;
            set;
        }

        public bool EsitoOperazione
        {
            get;
            set;
        }

        public string ExceptionMessage
        {
            get;
            set;
        }
    }
}
