using System.Net;
using AuditManager.Shared.Attributes;
using SQLite;

namespace AuditManager.Models.Tables
{
    /// <summary>
    /// Question table; text, help and help attachment are HTML-decoded on set.
    /// </summary>
    [Table("Domande")]
    [TableReplication(Replicate = true)]
    public class Domande : BaseTable
    {
        private string _Testo;
        private string _Help;
        private string _HelpAllegato;

        /// <summary>
        /// IdTipoDomanda, IdCategoria and Testo are NOT NULL; Valori is free text with no format
        /// enforced here.
        /// </summary>
        [NotNull] public int IdDomanda { get; set; }
        [NotNull] public int IdTipoDomanda { get; set; }
        [NotNull] public int IdCategoria { get; set; }
        [NotNull] public string Testo { get { return _Testo; } set { _Testo = WebUtility.HtmlDecode(value); } }
        public string Valori { get; set; }
        public string Help { get { return _Help; } set { _Help = WebUtility.HtmlDecode(value); } }
        public string HelpAllegato { get { return _HelpAllegato; } set { _HelpAllegato = WebUtility.HtmlDecode(value); } }

        //Subdomanda (null se parent)
        public int? IdDomandaParent { get; set; }

        /// <summary>
        /// Parent answer value that, together with IdDomandaParent, ties a sub-question to its
        /// parent; both are null on a parent question.
        /// </summary>
        public string ValoreDomandaParent { get; set; }

        //NC
        public int? IdCriticita { get; set; }

        //Matrice Criticita'
        public int? Attributo { get; set; }

        //Punteggio (stringa compatta che puo' contenere punteggio per input apertura, punteggio relativo a ciascuna risposta di tipo Choice o punteggio relativo a ciascun attributo di una DomandaMatrice
        public string Punteggio { get; set; }

        //Punto Norma
        public string CodPuntoNorma { get; set; }
        /// <summary>
        /// The norm point is stored as a code and description pair.
        /// </summary>
        public string DesPuntoNorma { get; set; }

        //Processo Interno (puo' rappresentare il template di GDL del Processo Interno da proporre all'auditor o il template delle domande di Processo Interno)
        public string IdProcessoInterno { get; set; }

        //Se e' valorizzata consente di dare il suggerimento di motivazioni di NC per ciascuna risposta 
        public string RisposteNcDft { get; set; }

        //Note*****************************
        //Nr campi
        [NotNull] public int NrCampiNote { get; set; }
        //Placeholder
        [NotNull] public string PlaceholderNote { get; set; }
        //Elenco delle tipologie di campi.Q=qualitativo,A=analitico,N=numerico,caratteri separati da virgola
        [NotNull] public string TipoCampiNote { get; set; }

        //Risposte (solo per domande parent)
        public string RisposteDft { get; set; }

        //Risposta-Indice 5 Livelli di Attributo (NEW 07/03/2023)****************************************************
        public int? IdRisposteDettaglioMacroAttributo1 { get; set; }
        /// <summary>
        /// Five macro-attribute and attribute pairs, each nullable; an unused level stays null.
        /// </summary>
        public int? IdRisposteDettaglioAttributo1 { get; set; }

        public int? IdRisposteDettaglioMacroAttributo2 { get; set; }
        public int? IdRisposteDettaglioAttributo2 { get; set; }

        public int? IdRisposteDettaglioMacroAttributo3 { get; set; }
        public int? IdRisposteDettaglioAttributo3 { get; set; }

        public int? IdRisposteDettaglioMacroAttributo4 { get; set; }
        public int? IdRisposteDettaglioAttributo4 { get; set; }

        public int? IdRisposteDettaglioMacroAttributo5 { get; set; }
        public int? IdRisposteDettaglioAttributo5 { get; set; }
        //*********************************************************************************************************

        public int IdTipoAudit { get; set; }
        /// <summary>
        /// Kept together with IdCategoria; nothing here checks that they agree with CheckCategorie.
        /// </summary>
        public int IdChecklist { get; set; }

        /// <summary>
        /// Descriptive text for the question type, stored as given, without decoding.
        /// </summary>
        public string DesTipoDomande { get; set; }

        //(NEW 25/02/2022)
        public bool PrevedeProcesso { get; set; }
        /// <summary>
        /// Meaningful only together with PrevedeProcesso; it stays null when there is no process.
        /// </summary>
        public int? IdProcesso { get; set; }

        //NEW 09/03/2023
        public bool? FlagMultimediale { get; set; }
    }
}
