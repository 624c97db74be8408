/*
 * A bundle of values handed from one page to another. It carries the current audit, checklist,
 * category, question, detail rows, process and evidence, plus flags and text that the receiving
 * page reads, and an optional target page type.
 */
using System;
using AuditManager.Models.Tables;

namespace AuditManager.Models
{
    public class NavigationParameterModel : BaseModel
    {
        public Tables.Audit Audit { get; set; }

        public AuditChecklist Checklist { get; set; }

        public AuditCategorie Categoria { get; set; }

        public AuditDomandeRisposte Domanda { get; set; }

        public AuditRisposteDettaglio[] Dettaglio { get; set; }

        public Processi Processo { get; set; }

        public AuditEvidenze Evidenza { get; set; }

        public NavigationFrom NavigationFrom { get; set; }

        public Type TargetType { get; set; }

        public bool Photo { get; set; }

        public bool Drawing { get; set; }

        public bool Gallery { get; set; }

        public bool HideEdit { get; set; }

        public bool DoRollback { get; set; }

        public string OldValue { get; set; }

        public bool DoAction { get; set; }

        public string Titolo { get; set; }

        /// <summary>
        /// By default the object references are null, Photo, Drawing and DoRollback are false, and
        /// DoAction is true. Gallery, HideEdit, Audit, Domanda, OldValue and Titolo keep their type
        /// defaults.
        /// </summary>
        public NavigationParameterModel()
        {
            Checklist = null;
            Categoria = null;
            Dettaglio = null;
            Processo = null;
            Evidenza = null;
            Photo = false;
            Drawing = false;
            DoRollback = false;
            // DoAction is the only flag that starts true, so callers must clear it explicitly to
            // turn it off.
            DoAction = true;
        }
    }
}
