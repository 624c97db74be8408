/*
 * Maps one row of the replicated Checklist table. The code and both description setters
 * HTML-decode what they receive, so the stored text is already plain, while Immagine is kept raw.
 * ImmagineScaricata raises a change notification on every assignment, even when the value does not
 * change, so views bound to it refresh whenever it is set.
 */
using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;
using Newtonsoft.Json;

namespace AuditManager.Models.Tables
{
    [Table("Checklist")]
    [TableReplication(Replicate = true)]
    public class Checklist : BaseTable
    {
        private string _CodCheckList;
        private string _DescChecklist;
        private string _DescChecklist2;
        private bool immagineScaricata;

        [NotNull] public int IdCheckList { get; set; }
        public string CodCheckList { get { return _CodCheckList; } set { _CodCheckList = WebUtility.HtmlDecode(value); } }
        public string DescChecklist { get { return _DescChecklist; } set { _DescChecklist = WebUtility.HtmlDecode(value); } }
        public string DescChecklist2 { get { return _DescChecklist2; } set { _DescChecklist2 = WebUtility.HtmlDecode(value); } }
        public string Immagine { get; set; }
        public int IdTipoAudit { get; set; }

        public bool ImmagineScaricata
        {
            get
            {
                return immagineScaricata;
            }
            set
            {
                // The field is written before the event fires, so handlers that read
                // ImmagineScaricata see the new value.
                immagineScaricata = value;
                OnPropertyChanged("ImmagineScaricata");
            }
        }
    }
}
