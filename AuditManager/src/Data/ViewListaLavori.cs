/*
 * A work-list row: an AuditRisposteDettaglio record extended with the question, category and
 * checklist texts, up to five macro and attribute description pairs, attachments, and the UI state
 * the list binds to. Read-only properties join those parts into display strings. VerificaAzioni
 * derives the delete and attachment-list visibility from IsEnabled and ContaAllegati, so both must
 * be set before it runs. ViewListaLavoriAuditor is the same row under its own type.
 */
using AuditManager.Models.Tables;
using AuditManager.Shared.Constants;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.ObjectModel;

namespace AuditManager.Data
{
    /// <summary>
    /// [Serializable] marks the type for runtime serialization. The UI-only properties below also
    /// carry JsonIgnore, so JSON copies leave them out.
    /// </summary>
    [Serializable]
    public class ViewListaLavori : AuditRisposteDettaglio
    {
        private int contaAllegati;

        private ObservableCollection<BottoneDomanda> bottoniAzioni;

        private bool _IsEnabled = false;

        private bool _CancellaVisible = false;
        public string TestoDomanda { get; set; }

        public string ColoreDomanda { get; set; }

        public int StatoDomanda { get; set; }

        public bool PrevedeProcesso { get; set; }

        public int IdCategoria { get; set; }

        public string DescCategoria { get; set; }

        public int Ordine { get; set; }

        public int IdChecklist { get; set; }

        public string DescChecklist { get; set; }
        public string DescMacro1 { get; set; }
        public string DescAttr1 { get; set; }
        public string DescMacro2 { get; set; }
        public string DescAttr2 { get; set; }
        public string DescMacro3 { get; set; }
        public string DescAttr3 { get; set; }
        public string DescMacro4 { get; set; }
        public string DescAttr4 { get; set; }
        public string DescMacro5 { get; set; }
        public string DescAttr5 { get; set; }
        public string ColoreDettaglio { get; set; }

        /// <summary>
        /// Read by VerificaAzioni, which shows the attachment list only when this is above zero.
        /// </summary>
        public int ContaAllegati
        {
            get => contaAllegati;
            set { contaAllegati = value; OnPropertyChanged(nameof(ContaAllegati)); }
        }
        public string DescStatoNc { get; set; }

        public int NrCampiTestoNc { get; set; }
        public string PlaceholderTestoNc { get; set; }

        public ObservableCollection<BottoneDomanda> BottoniAzioni
        {
            get => bottoniAzioni;
            set { bottoniAzioni = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// [JsonIgnore] and [Ignore] keep this out of JSON and out of the SQLite mapping, so it
        /// exists only in memory and is false in every new instance.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; OnPropertyChanged(); }
        }

        [JsonIgnore]
        [Ignore]
        public bool CancellaVisible
        {
            get { return _CancellaVisible; }
            set { _CancellaVisible = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Joins the macro and attribute descriptions with a space, but only when the attribute
        /// description is set. "Area" and "North" give "Area North", while an empty DescAttr1 gives
        /// "" even if DescMacro1 is set. Attributo2 to Attributo5 do the same with their own pairs.
        /// </summary>
        [Ignore]
        public string Attributo1
        {
            get
            {
                if (!string.IsNullOrEmpty(DescAttr1))
                {
                    return DescMacro1 + " " + DescAttr1;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [Ignore]
        public string Attributo2
        {
            get
            {
                if (!string.IsNullOrEmpty(DescAttr2))
                {
                    return DescMacro2 + " " + DescAttr2;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [Ignore]
        public string Attributo3
        {
            get
            {
                if (!string.IsNullOrEmpty(DescAttr3))
                {
                    return DescMacro3 + " " + DescAttr3;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [Ignore]
        public string Attributo4
        {
            get
            {
                if (!string.IsNullOrEmpty(DescAttr4))
                {
                    return DescMacro4 + " " + DescAttr4;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        [Ignore]
        public string Attributo5
        {
            get
            {
                if (!string.IsNullOrEmpty(DescAttr5))
                {
                    return DescMacro5 + " " + DescAttr5;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Formats the date with Constants.DateTimeFormat, the same format ViewAuditDomandeRisposte
        /// uses to parse stored dates; no date gives "".
        /// </summary>
        [Ignore]
        public string DataPrevistaRisoluzioneString
        {
            get
            {
                if (DataPrevistaRisoluzione.HasValue)
                {
                    return DataPrevistaRisoluzione.Value.ToString(Constants.DateTimeFormat);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        private string testoCompleto;


        [JsonIgnore]
        [Ignore]
        public string TestoCompleto
        {
            get => testoCompleto;
            set { testoCompleto = value; OnPropertyChanged(); }
        }


        private bool processoVisible = false;

        [JsonIgnore]
        [Ignore]
        public bool ProcessoVisible
        {
            get => processoVisible;
            set { processoVisible = value; OnPropertyChanged(); }
        }

        private bool dettagliVisibile = false;

        [JsonIgnore]
        [Ignore]
        public bool DettagliVisibile
        {
            get => dettagliVisibile;
            set { dettagliVisibile = value; OnPropertyChanged(); }
        }

        private ObservableCollection<AuditAllegatiRisposta> listaAllegati;
        public ObservableCollection<AuditAllegatiRisposta> ListaAllegati
        { get => listaAllegati; set { listaAllegati = value; OnPropertyChanged(); } }

        public bool IsVisibleTestoTradotto { get; set; }

        public bool IsVisibleNoteTradotte { get; set; }

        /// <summary>
        /// Starts with empty button and attachment collections, so bindings find lists from the
        /// start.
        /// </summary>
        public ViewListaLavori()
        {

            BottoniAzioni = new ObservableCollection<BottoneDomanda>();
            ListaAllegati = new ObservableCollection<AuditAllegatiRisposta>();
        }


        /// <summary>
        /// Delete is shown exactly when the row is enabled, and the inherited attachment-list flag
        /// is set when ContaAllegati is above zero; set both values first.
        /// </summary>
        public void VerificaAzioni()
        {
            CancellaVisible = IsEnabled;
            ListaAllegatiVisible = ContaAllegati > 0;
        }


    }

    /// <summary>
    /// Adds no members, so it behaves exactly like ViewListaLavori while being a distinct type.
    /// </summary>
    public class ViewListaLavoriAuditor : ViewListaLavori
    {
        public ViewListaLavoriAuditor()
        {
        }

    }
}
