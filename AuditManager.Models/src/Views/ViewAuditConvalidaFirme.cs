/*
 * Holds one joined row of audit answer and answer-detail data, with question, category, color and
 * attachment-count columns, as read from a view. Unlike the other view models, it implements
 * INotifyPropertyChanged itself instead of inheriting a table class. TestoCompleto is excluded
 * from both SQLite mapping and JSON and is the only property that notifies, so code can set it
 * after loading and bound controls still update.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using SQLite;

namespace AuditManager.Models.Views
{
    /// <summary>
    /// Modello che aggiunge alla relativa TABLE solo i campi VIEW cui si riferisce
    /// </summary>
    public class ViewAuditConvalidaFirme : INotifyPropertyChanged
    {
        private string testoCompleto;

        public int IdAudit { get; set; }
        public Guid IdRispostaGuid { get; set; }
        public int IdDomanda { get; set; }
        public string Risposta { get; set; }
        public string Note { get; set; }

        public string TestoDomanda { get; set; }
        public int PkidDomanda { get; set; }
        public int IdCategoria { get; set; }
        public string DescCategoria { get; set; }
        public int PkidDettaglio { get; set; }
        public int IdRispostaDettaglio { get; set; }
        public Guid IdRispostaDettaglioGuid { get; set; }
        public string TestoDettaglio { get; set; }
        public int NrCampiTestoNc { get; set; }
        public string PlaceholderTestoNc { get; set; }
        public int IdStatoNC { get; set; }
        public string ColoreDettaglio { get; set; }
        public bool HaDettagli { get; set; }
        public string ColoreDomanda { get; set; }
        public int NrDomande { get; set; }
        public int NrAllegatiDomanda { get; set; }
        public int NrAllegatiDettaglio { get; set; }

        /// <summary>
        /// Because it is ignored by SQLite and JSON, it stays null after a query or deserialization
        /// until code assigns it.
        /// </summary>
        [IgnoreAttribute()]
        [JsonIgnoreAttribute()]
        public string TestoCompleto
        {
            get
            {
                return this.testoCompleto;
            }
            set
            {
                this.testoCompleto = value;
                // The field is assigned before the event is raised, so handlers reading
                // TestoCompleto get the new text.
                this.OnPropertyChanged("TestoCompleto");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call skips raising when no handler is attached, which avoids a
            // NullReferenceException.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
