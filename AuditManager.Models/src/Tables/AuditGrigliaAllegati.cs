using Newtonsoft.Json;
using SQLite;
using System;
using System.Net;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Classe che rappresenta i dati salvati attraverso la griglia-allegati nel controllo.
    /// </summary>
    [Table("AuditGrigliaAllegati")]
    [Shared.Attributes.TableReplicationAttribute(Replicate = true)]
    public class AuditGrigliaAllegati : AuditBaseTable
    {
        #region Variabili

        /// <summary>
        /// Twenty generic columns hold the grid cells. Their meaning depends on the header row
        /// referenced by IdTabellaIntestazione, not on the column number.
        /// </summary>
        private string _Colonna1;
        private string _Colonna2;
        private string _Colonna3;
        private string _Colonna4;
        private string _Colonna5;
        private string _Colonna6;
        private string _Colonna7;
        private string _Colonna8;
        private string _Colonna9;
        private string _Colonna10;
        private string _Colonna11;
        private string _Colonna12;
        private string _Colonna13;
        private string _Colonna14;
        private string _Colonna15;
        private string _Colonna16;
        private string _Colonna17;
        private string _Colonna18;
        private string _Colonna19;
        private string _Colonna20;

        #endregion

        #region Proprietà

        /// <summary>
        /// Identificativo univoco della Tabella.
        /// </summary>
        [NotNull]
        public Guid IdTabella { get; set; }

        /// <summary>
        /// Identificativo univoco della Risposta.
        /// </summary>
        [NotNull]
        public Guid IdRispostaGuid { get; set; }

        /// <summary>
        /// Identificativo univoco della Risposta nella risposta dettagliata. E' un int che viene incrementato per ogni controllo. E' nullable perchè inizialmente non viene salvato e viene modificato dopo la sincronizzazione. Viene utilizzato per i controlli.
        /// </summary>
        public int? IdRispostaDettaglio { get; set; }

        /// <summary>
        /// Identificativo univoco della Risposta nella risposta dettagliata. E' un Guid che NON viene incrementato per ogni controllo. E' nullable perchè non tutte le risposte usano Guid come Id. Viene utilizzato per i controlli.
        /// </summary>
        public Guid? IdRispostaDettaglioGuid { get; set; }

        /// <summary>
        /// Identificativo univoco della tabella ModelliDomandeInterdipendenti (IdTabella) relativa agli Allegati.
        /// </summary>
        public Guid? IdTabellaIntestazione { get; set; }

        /// <summary>
        /// Allegato.
        /// </summary>
        public string Colonna1 { get => _Colonna1; set => _Colonna1 = WebUtility.HtmlDecode(value); }

        /// <summary>
        /// Descrizione allegato.
        /// </summary>
        public string Colonna2 { get => _Colonna2; set => _Colonna2 = WebUtility.HtmlDecode(value); }

        /// <summary>
        /// Data allegato.
        /// </summary>
        public string Colonna3 { get => _Colonna3; set => _Colonna3 = WebUtility.HtmlDecode(value); }

        /// <summary>
        /// Intestazione 4.
        /// </summary>
        public string Colonna4 { get => _Colonna4; set => _Colonna4 = WebUtility.HtmlDecode(value); }

        /// <summary>
        /// Intestazione 5.
        /// </summary>
        public string Colonna5 { get => _Colonna5; set => _Colonna5 = WebUtility.HtmlDecode(value); }

        /// <summary>
        /// Intestazione 6.
        /// </summary>
        public string Colonna6 { get => _Colonna6; set => _Colonna6 = WebUtility.HtmlDecode(value); }

        /// <summary>
        /// Intestazione 7.
        /// </summary>
        public string Colonna7 { get => _Colonna7; set => _Colonna7 = WebUtility.HtmlDecode(value); }

        /// <summary>
        /// Intestazione 8.
        /// </summary>
        public string Colonna8 { get => _Colonna8; set => _Colonna8 = WebUtility.HtmlDecode(value); }

        /// <summary>
        /// Colonna9 to Colonna20 behave exactly like the documented columns. Each is an
        /// HTML-decoded string, null-preserving, and stored and serialized.
        /// </summary>
        public string Colonna9 { get => _Colonna9; set => _Colonna9 = WebUtility.HtmlDecode(value); }

        public string Colonna10 { get => _Colonna10; set => _Colonna10 = WebUtility.HtmlDecode(value); }

        public string Colonna11 { get => _Colonna11; set => _Colonna11 = WebUtility.HtmlDecode(value); }

        public string Colonna12 { get => _Colonna12; set => _Colonna12 = WebUtility.HtmlDecode(value); }

        public string Colonna13 { get => _Colonna13; set => _Colonna13 = WebUtility.HtmlDecode(value); }

        public string Colonna14 { get => _Colonna14; set => _Colonna14 = WebUtility.HtmlDecode(value); }

        public string Colonna15 { get => _Colonna15; set => _Colonna15 = WebUtility.HtmlDecode(value); }

        public string Colonna16 { get => _Colonna16; set => _Colonna16 = WebUtility.HtmlDecode(value); }

        public string Colonna17 { get => _Colonna17; set => _Colonna17 = WebUtility.HtmlDecode(value); }

        public string Colonna18 { get => _Colonna18; set => _Colonna18 = WebUtility.HtmlDecode(value); }

        public string Colonna19 { get => _Colonna19; set => _Colonna19 = WebUtility.HtmlDecode(value); }

        public string Colonna20 { get => _Colonna20; set => _Colonna20 = WebUtility.HtmlDecode(value); }

        /// <summary>
        /// Stato NC per la creazione della Non Conformità.
        /// </summary>
        [NotNull]
        public int IdStatoNcCreazione { get; set; }

        #endregion

        public AuditGrigliaAllegati()
        {
            // Each new grid row gets its own IdTabella. A loaded row keeps its stored value, which
            // overwrites this one.
            IdTabella = Guid.NewGuid();
        }
    }
}
