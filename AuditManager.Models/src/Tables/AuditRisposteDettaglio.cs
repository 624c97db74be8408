/*
 * Maps one row to the AuditRisposteDettaglio SQLite table, inheriting PKID and change notification
 * from BaseTable. Testo, Nota, TestoTradotto and NoteTradotte HTML-decode every value assigned
 * through their setters and raise PropertyChanged. ListaAllegatiVisible is screen state kept out
 * of both the table and JSON. The default constructor gives each instance a new
 * IdRispostaDettaglioGuid, marks it active and unsynchronized and stamps it with the current time.
 * The copy constructor runs it first and then copies a chosen subset of fields, so a copy does not
 * inherit the source's identity, sync state or dates.
 */
using AuditManager.Models.Sync;
using AuditManager.Shared.Attributes;
using AuditManager.Shared.Constants;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Net;

namespace AuditManager.Models.Tables
{
    [Table("AuditRisposteDettaglio")]
    [TableReplication(Replicate = true)]
    public class AuditRisposteDettaglio : BaseTable
    {
        [NotNull]
        public int IdAudit { get; set; }

        [NotNull]
        public Guid IdRispostaGuid { get; set; }

        /// <summary>
        /// Generated anew in every constructor call, including the copy constructor, so a copy gets
        /// its own value while still sharing IdRispostaGuid with its source.
        /// </summary>
        [NotNull]
        public Guid IdRispostaDettaglioGuid { get; set; }

        public int IdRispostaDettaglio { get; set; }

        private string testo;
        /// <summary>
        /// WebUtility.HtmlDecode returns null for null, so the text can be cleared; PropertyChanged
        /// fires on every assignment, even when the value is unchanged.
        /// </summary>
        public string Testo
        {
            get { return testo; }
            set
            {
                // Decoding already-decoded text can change it again, because a literal "&amp;"
                // turns into "&". Assigning a stored value back through this setter can therefore
                // alter it.
                testo = WebUtility.HtmlDecode(value);
                OnPropertyChanged("Testo");
            }
        }

        /// <summary>
        /// The ten attribute links are optional and all of them are copied by the copy constructor.
        /// </summary>
        public int? IdRisposteDettaglioMacroAttributo1 { get; set; }
        public int? IdRisposteDettaglioAttributo1 { get; set; }
        public int? IdRisposteDettaglioMacroAttributo2 { get; set; }
        public int? IdRisposteDettaglioAttributo2 { get; set; }
        public int? IdRisposteDettaglioMacroAttributo3 { get; set; }
        public int? IdRisposteDettaglioAttributo3 { get; set; }
        public int? IdRisposteDettaglioMacroAttributo4 { get; set; }
        public int? IdRisposteDettaglioAttributo4 { get; set; }
        public int? IdRisposteDettaglioMacroAttributo5 { get; set; }
        public int? IdRisposteDettaglioAttributo5 { get; set; }
        public DateTime DataRisposta { get; set; }
        public int IdStatoNC { get; set; }

        private string nota;
        /// <summary>
        /// Decoded like Testo: assigning "A &amp;amp; B" stores and returns "A &amp; B", and the
        /// encoded form is not kept.
        /// </summary>
        public string Nota
        {
            get { return nota; }
            set
            {
                nota = WebUtility.HtmlDecode(value);
                OnPropertyChanged("Nota");
            }
        }

        public DateTime? DataPrevistaRisoluzione { get; set; }
        public int? IdUtenteModifica { get; set; }
        public DateTime? DataModifica { get; set; }

        [NotNull]
        public bool Sincronizzato { get; set; }
        public DateTime? DataSincronizzato { get; set; }

        [NotNull]
        public DateTime DataCreazione { get; set; }
        [NotNull]
        public bool Attivo { get; set; }
        public DateTime? DataCancellazione { get; set; }
        public int? IdAllegatoCommento { get; set; }
        public Guid? IdAllegatoPerAzione { get; set; }
        public decimal? CoordinataX { get; set; }
        public decimal? CoordinataY { get; set; }
        public string NomeMappa { get; set; }
        public bool? IsMappata { get; set; }
        public Guid? NcMultipla { get; set; }
        public string TypeRP { get; set; }

        /// <summary>
        /// The Ignore and JsonIgnore attributes on the property keep this state out of SQLite and
        /// JSON; the constructor starts it at false.
        /// </summary>
        private bool listaAllegatiVisible;
        [JsonIgnore]
        [Ignore]
        public bool ListaAllegatiVisible
        {
            get { return listaAllegatiVisible; }
            set
            {
                listaAllegatiVisible = value;
                OnPropertyChanged("ListaAllegatiVisible");
            }
        }

        /// <summary>
        /// Both are reset to null in the constructor and not copied, so a copied row carries
        /// neither value until assigned.
        /// </summary>
        public int? PKIDBackEnd { get; set; }
        public int? PKIDOrigine { get; set; }

        private string testoTradotto;
        public string TestoTradotto
        {
            get { return testoTradotto; }
            set
            {
                testoTradotto = WebUtility.HtmlDecode(value);
                OnPropertyChanged("TestoTradotto");
            }
        }

        private string noteTradotte;
        public string NoteTradotte
        {
            get { return noteTradotte; }
            set
            {
                noteTradotte = WebUtility.HtmlDecode(value);
                OnPropertyChanged("NoteTradotte");
            }
        }

        /// <summary>
        /// DataRisposta and DataCreazione read DateTime.Now separately, so they can differ by a few
        /// ticks; PropertyChanged raised here reaches no one because nothing can subscribe yet.
        /// </summary>
        public AuditRisposteDettaglio()
        {
            IdRispostaDettaglioGuid = Guid.NewGuid();
            IdRispostaDettaglio = 0;
            Attivo = true;
            Sincronizzato = false;
            DataRisposta = DateTime.Now;
            DataCreazione = DateTime.Now;
            ListaAllegatiVisible = false;

            PKIDBackEnd = null;
            PKIDOrigine = null;
        }

        /// <summary>
        /// Left at the defaults of this(): PKID, IdRispostaDettaglio, DataRisposta, DataCreazione,
        /// Sincronizzato, DataSincronizzato, Attivo, DataCancellazione, TypeRP, PKIDBackEnd and
        /// PKIDOrigine. Inserting the copy therefore yields a new active, unsynchronized row.
        /// </summary>
        public AuditRisposteDettaglio(AuditRisposteDettaglio e) : this()
        {
            IdAudit = e.IdAudit;
            IdRispostaGuid = e.IdRispostaGuid;
            // Assigns the backing field directly, so already-decoded text is copied as is.
            testo = e.testo;
            IdRisposteDettaglioMacroAttributo1 = e.IdRisposteDettaglioMacroAttributo1;
            IdRisposteDettaglioMacroAttributo2 = e.IdRisposteDettaglioMacroAttributo2;
            IdRisposteDettaglioMacroAttributo3 = e.IdRisposteDettaglioMacroAttributo3;
            IdRisposteDettaglioMacroAttributo4 = e.IdRisposteDettaglioMacroAttributo4;
            IdRisposteDettaglioMacroAttributo5 = e.IdRisposteDettaglioMacroAttributo5;
            IdRisposteDettaglioAttributo1 = e.IdRisposteDettaglioAttributo1;
            IdRisposteDettaglioAttributo2 = e.IdRisposteDettaglioAttributo2;
            IdRisposteDettaglioAttributo3 = e.IdRisposteDettaglioAttributo3;
            IdRisposteDettaglioAttributo4 = e.IdRisposteDettaglioAttributo4;
            IdRisposteDettaglioAttributo5 = e.IdRisposteDettaglioAttributo5;
            IdStatoNC = e.IdStatoNC;
            nota = e.nota;
            DataPrevistaRisoluzione = e.DataPrevistaRisoluzione;
            IdUtenteModifica = e.IdUtenteModifica;
            DataModifica = e.DataModifica;
            NcMultipla = e.NcMultipla;
            IdAllegatoPerAzione = e.IdAllegatoPerAzione;
            IdAllegatoCommento = e.IdAllegatoCommento;
            CoordinataX = e.CoordinataX;
            CoordinataY = e.CoordinataY;
            NomeMappa = e.NomeMappa;
            IsMappata = e.IsMappata;
            testoTradotto = e.testoTradotto;
            noteTradotte = e.noteTradotte;
        }
    }
}
