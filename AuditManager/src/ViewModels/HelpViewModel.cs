/*
 * Prepares the content of a help screen for either a checklist question or a process, choosing
 * between them by whether the navigation parameter carries a process. For a question it shows
 * either inline help text or the file name of a help attachment, and sets up a command that
 * downloads the attachment or opens it once it is on the device. For a process it copies the
 * description, recording time and frequency, and the four non-conformity texts, and their
 * visibility follows the process's PrevedeNc flag. All values are set once in the constructor, and
 * each bindable property raises a change notification so the page refreshes.
 */
using System.Linq;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models;
using AuditManager.Models.Tables;
using Plugin.FilePicker;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class HelpViewModel : BaseViewModel
    {
        private string pageTitle = string.Empty;
        public string PageTitle
        {
            get => pageTitle;
            set
            {
                pageTitle = value;
                OnPropertyChanged("PageTitle");
            }
        }

        private string descrizione = string.Empty;
        public string Descrizione
        {
            get => descrizione;
            set
            {
                descrizione = value;
                OnPropertyChanged("Descrizione");
            }
        }

        private string tempoRegistrazione = string.Empty;
        public string TempoRegistrazione
        {
            get => tempoRegistrazione;
            set
            {
                tempoRegistrazione = value;
                OnPropertyChanged("TempoRegistrazione");
            }
        }

        private string frequenzaRegistrazione = string.Empty;
        public string FrequenzaRegistrazione
        {
            get => frequenzaRegistrazione;
            set
            {
                frequenzaRegistrazione = value;
                OnPropertyChanged("FrequenzaRegistrazione");
            }
        }

        private string testoNcPrimario = string.Empty;
        public string TestoNcPrimario
        {
            get => testoNcPrimario;
            set
            {
                testoNcPrimario = value;
                OnPropertyChanged("TestoNcPrimario");
            }
        }

        private bool visibileNcPrimario;
        public bool VisibileNcPrimario
        {
            get => visibileNcPrimario;
            set
            {
                visibileNcPrimario = value;
                OnPropertyChanged("VisibileNcPrimario");
            }
        }

        private string testoNcSecondario = string.Empty;
        public string TestoNcSecondario
        {
            get => testoNcSecondario;
            set
            {
                testoNcSecondario = value;
                OnPropertyChanged("TestoNcSecondario");
            }
        }

        private bool visibileNcSecondario;
        public bool VisibileNcSecondario
        {
            get => visibileNcSecondario;
            set
            {
                visibileNcSecondario = value;
                OnPropertyChanged("VisibileNcSecondario");
            }
        }

        private string testoNCPrua = string.Empty;
        public string TestoNCPrua
        {
            get => testoNCPrua;
            set
            {
                testoNCPrua = value;
                OnPropertyChanged("TestoNCPrua");
            }
        }

        private bool visibileNcPrua;
        public bool VisibileNcPrua
        {
            get => visibileNcPrua;
            set
            {
                visibileNcPrua = value;
                OnPropertyChanged("VisibileNcPrua");
            }
        }

        private string testoNCPoppa = string.Empty;
        public string TestoNCPoppa
        {
            get => testoNCPoppa;
            set
            {
                testoNCPoppa = value;
                OnPropertyChanged("TestoNCPoppa");
            }
        }

        private bool visibileNcPoppa;
        public bool VisibileNcPoppa
        {
            get => visibileNcPoppa;
            set
            {
                visibileNcPoppa = value;
                OnPropertyChanged("VisibileNcPoppa");
            }
        }

        private AuditDomandeRisposte domanda;
        public AuditDomandeRisposte Domanda
        {
            get => domanda;
            set
            {
                domanda = value;
                OnPropertyChanged("Domanda");
            }
        }

        private bool isForQuestion;
        public bool IsForQuestion
        {
            get => isForQuestion;
            set
            {
                isForQuestion = value;
                OnPropertyChanged("IsForQuestion");
            }
        }

        private bool isHelpAttach;
        public bool IsHelpAttach
        {
            get => isHelpAttach;
            set
            {
                isHelpAttach = value;
                OnPropertyChanged("IsHelpAttach");
            }
        }
        /// <summary>
        /// Assigned only when the question has a help attachment, so it stays null for inline help
        /// text and for processes.
        /// </summary>
        public Command<Models.Tables.AuditDomandeRisposte> OpenAttachCommand { get; set; }

        public HelpViewModel(Models.NavigationParameterModel parametro)
        {
            // The title joins category and question text with " - ", for example "Safety - Are
            // exits marked?", and the first detail's text is appended when there is one, giving
            // "Safety - Are exits marked? - Deck 2".
            PageTitle = ((Models.Tables.Categorie)parametro.Categoria).DescCategoria + " - " + ((Models.Tables.Domande)parametro.Domanda).Testo;
            if (parametro.Dettaglio != null && parametro.Dettaglio.Count() > 0)
            {
                PageTitle = PageTitle + " - " + parametro.Dettaglio.FirstOrDefault().Testo;
            }

            // A missing process means the screen is about a question; both branches below depend
            // on this flag.
            IsForQuestion = parametro.Processo == null;

            if (IsForQuestion)
            {
                Domanda = parametro.Domanda;
                // Inline help is applied first so that an attachment, checked next, overrides it:
                // when both are present, Descrizione ends up holding the file name and
                // IsHelpAttach is true.
                if (!string.IsNullOrEmpty(Domanda.Help))
                {
                    IsHelpAttach = false;
                    Descrizione = Domanda.Help;
                }
                if (!string.IsNullOrEmpty(Domanda.HelpAllegato))
                {
                    IsHelpAttach = true;
                    // Only the last non-empty segment of the path is shown, so
                    // "help/docs/manual.pdf" displays as "manual.pdf" and a trailing slash does
                    // not produce an empty name.
                    this.Descrizione = Domanda.HelpAllegato.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries).Last();
                    OpenAttachCommand = new Command<AuditDomandeRisposte>(async (AuditDomandeRisposte obj) => await ExecuteOpenAttachCommand(obj));
                }
            }
            else
            {
                // Process mode fills the numeric fields as text for display, and none of the
                // question-related properties are touched.
                Descrizione = parametro.Processo.DescProcesso;
                TempoRegistrazione = parametro.Processo.TempoRegistrazione.ToString();
                FrequenzaRegistrazione = parametro.Processo.FrequenzaRegistrazione.ToString();
                TestoNcPrimario = parametro.Processo.TestoNCPrimario;
                TestoNcSecondario = parametro.Processo.TestoNCSecondario;
                TestoNCPrua = parametro.Processo.TestoNCPrua;
                TestoNCPoppa = parametro.Processo.TestoNCPoppa;
                // All four non-conformity sections share the single PrevedeNc flag, so they are
                // either all shown or all hidden.
                VisibileNcPrimario = parametro.Processo.PrevedeNc;
                visibileNcSecondario = parametro.Processo.PrevedeNc;
                VisibileNcPrua = parametro.Processo.PrevedeNc;
                VisibileNcPoppa = parametro.Processo.PrevedeNc;
            }
        }
        /// <summary>
        /// Works on the question passed as the command parameter, not on the Domanda property, and
        /// does nothing when that question has no help attachment path.
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteOpenAttachCommand(AuditDomandeRisposte parametro)
        {
            if (!string.IsNullOrEmpty(parametro.HelpAllegato))
            {
                // When the file is not yet local, this call only downloads it; the document opens
                // on a later tap, once HelpScaricato is true.
                if (!parametro.HelpScaricato)
                {
                    await FunctionsHelper.DownloadHelpFile(parametro);
                }
                else
                {
                    // HelpAllegato is handed to the platform-specific IDocumentViewer as the local
                    // file path to display.
                    DependencyService.Get<IDocumentViewer>().ShowDocumentFile(parametro.HelpAllegato);
                }
            }
        }

    }
}
