/*
 * Backs the page that completes an audit. The constructor takes the audit from the navigation
 * parameter and fills the form from its stored reasons, outcome list and new-reason list. Save
 * validates the form, copies its values onto the audit, marks it completed and sends the home-page
 * message. A signature drawn in a popup is written to the attachment folder, and its path is kept
 * for the save. Sync and Reset rerun the constructor's form setup, so entered values are replaced
 * by values read from the database.
 */
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using AuditManager.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class CompletaAuditViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// The audit being completed, shared by every method. It must be non-null, because the
        /// constructor reads DescAudit from it at once.
        /// </summary>
        Audit audit;
        public Audit Audit
        {
            get => audit;
            set
            {
                audit = value;
                OnPropertyChanged(nameof(Audit));
            }
        }

        string pageTitle = string.Empty;
        public string PageTitle
        {
            get => pageTitle;
            set
            {
                pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        /// <summary>
        /// First entry of MotiviAudit, or null when the audit has no reasons. SetForm reads its
        /// fields only when there is exactly one reason, and GetListaMotivazioni reads it with a
        /// null-safe access.
        /// </summary>
        AuditMotivi motivo;
        public AuditMotivi Motivo
        {
            get => motivo;
            set
            {
                motivo = value;
                OnPropertyChanged(nameof(Motivo));
            }
        }

        ObservableCollection<ComboboxItem> listaEsiti;
        public ObservableCollection<ComboboxItem> ListaEsiti
        {
            get => listaEsiti;
            set
            {
                listaEsiti = value;
                OnPropertyChanged(nameof(ListaEsiti));
            }
        }

        ObservableCollection<ComboboxItem> listaNuoveMotivazioni;
        public ObservableCollection<ComboboxItem> ListaNuoveMotivazioni
        {
            get => listaNuoveMotivazioni;
            set
            {
                listaNuoveMotivazioni = value;
                OnPropertyChanged(nameof(ListaNuoveMotivazioni));
            }
        }

        /// <summary>
        /// SetForm resets this to null, so an outcome must be picked again before each save.
        /// CheckForm rejects a null value before the save reads its ID.
        /// </summary>
        ComboboxItem esitoSelezionato;
        public ComboboxItem EsitoSelezionato
        {
            get => esitoSelezionato;
            set
            {
                esitoSelezionato = value;
                OnPropertyChanged(nameof(EsitoSelezionato));
            }
        }

        /// <summary>
        /// GetListaMotivazioni sets this only when a reason matches the default reason's
        /// IdMotivazioneAuditNuovo. When none matches, it keeps any earlier value.
        /// </summary>
        ComboboxItem motivazioneSelezionata;
        public ComboboxItem MotivazioneSelezionata
        {
            get => motivazioneSelezionata;
            set
            {
                motivazioneSelezionata = value;
                OnPropertyChanged(nameof(MotivazioneSelezionata));
            }
        }

        bool inviaMailSelezionato;
        public bool InviaMailSelezionato
        {
            get => inviaMailSelezionato;
            set
            {
                inviaMailSelezionato = value;
                OnPropertyChanged(nameof(InviaMailSelezionato));
            }
        }

        bool nuovoAuditSelezionato;
        public bool NuovoAuditSelezionato
        {
            get => nuovoAuditSelezionato;
            set
            {
                nuovoAuditSelezionato = value;
                OnPropertyChanged(nameof(NuovoAuditSelezionato));
            }
        }

        bool copiaAllegatiSelezionato;
        public bool CopiaAllegatiSelezionato
        {
            get => copiaAllegatiSelezionato;
            set
            {
                copiaAllegatiSelezionato = value;
                OnPropertyChanged(nameof(CopiaAllegatiSelezionato));
            }
        }

        bool copiaRisposteSelezionato;
        public bool CopiaRisposteSelezionato
        {
            get => copiaRisposteSelezionato;
            set
            {
                copiaRisposteSelezionato = value;
                OnPropertyChanged(nameof(CopiaRisposteSelezionato));
            }
        }

        string testo;
        public string Testo
        {
            get => testo;
            set
            {
                testo = value;
                OnPropertyChanged(nameof(Testo));
            }
        }

        string dataNuovoAsString;
        public string DataNuovoAsString
        {
            get => dataNuovoAsString;
            set
            {
                dataNuovoAsString = value;
                OnPropertyChanged(nameof(DataNuovoAsString));
            }
        }

        /// <summary>
        /// Holds the three picker columns: the day as a two-digit string, the month key and the
        /// year string. ExecuteDataNuovoCommand indexes items 0 to 2, so it needs at least three.
        /// </summary>
        ObservableCollection<object> dataNuovo;
        public ObservableCollection<object> DataNuovo
        {
            get => dataNuovo;
            set
            {
                dataNuovo = value;
                OnPropertyChanged(nameof(DataNuovo));
            }
        }

        /// <summary>
        /// Comes from the global signature parameter and is set to false once a signature file has
        /// been saved.
        /// </summary>
        bool firmaVisibile;
        public bool FirmaVisibile
        {
            get => firmaVisibile;
            set
            {
                firmaVisibile = value;
                OnPropertyChanged(nameof(FirmaVisibile));
            }
        }

        ImageSource pathFirma;
        public ImageSource PathFirma
        {
            get => pathFirma;
            set
            {
                pathFirma = value;
                OnPropertyChanged(nameof(PathFirma));
            }
        }

        /// <summary>
        /// Full path of the saved signature file. It is copied to Audit.FirmaAudit on save and
        /// stays empty when no signature was drawn, because CheckForm does not require one.
        /// </summary>
        string pathFirmaString;
        public string PathFirmaString
        {
            get => pathFirmaString;
            set
            {
                pathFirmaString = value;
                OnPropertyChanged(nameof(PathFirmaString));
            }
        }

        /// <summary>
        /// Set to true when a signature file is written and again when a save passes validation.
        /// SetForm resets it to false.
        /// </summary>
        bool isSigned;
        public bool IsSigned
        {
            get => isSigned;
            set
            {
                isSigned = value;
                OnPropertyChanged(nameof(IsSigned));
            }
        }

        string outputMessage;
        public string OutputMessage
        {
            get => outputMessage;
            set
            {
                outputMessage = value;
                OnPropertyChanged(nameof(OutputMessage));
            }
        }

        #endregion

        #region Commands

        public Command SaveCommand { get; set; }
        public Command ResetCommand { get; set; }
        public Command OpenPickerCommand { get; set; }
        public Command<ObservableCollection<object>> DataNuovoCommand { get; set; }
        public Command<Stream> SaveFirmaCommand { get; set; }
        public Command OpenSignCommand { get; set; }

        #endregion

        #region Variables

        /// <summary>
        /// Reasons stored for this audit. A count of exactly one turns on the defaults in SetForm
        /// and the reason check in CheckForm.
        /// </summary>
        public List<AuditMotivi> MotiviAudit { get; set; }

        #endregion

        /// <summary>
        /// The order matters here. Audit must be set before the title and SetVisibilities, which
        /// read it. DataNuovo must exist before SetForm clears and fills it. SetForm must set
        /// Motivo before GetListaMotivazioni matches against it.
        /// </summary>
        public CompletaAuditViewModel(NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;

            Audit = parametro.Audit;
            PageTitle = AppResources.StringCompletaAudit + " " + Audit.DescAudit;
            
            SetVisibilities();

            ListaEsiti = new ObservableCollection<ComboboxItem>();
            DataNuovo = new ObservableCollection<object>();

            SaveCommand = new Command(async () => await ExecuteSaveCommand());
            ResetCommand = new Command(() => ExecuteResetCommand());
            OpenPickerCommand = new Command(() => ExecuteOpenPickerCommand());
            DataNuovoCommand = new Command<ObservableCollection<object>>((obj) => ExecuteDataNuovoCommand(obj));
            SaveFirmaCommand = new Command<Stream>(async (s) => await ExecuteSaveFirmaCommand(s));
            OpenSignCommand = new Command(async () => await ExecuteOpenSignCommand());
            // SyncCommand is assigned here to this page's own sync routine.
            SyncCommand = new Command(async () => await ExecuteSyncCommand());

            SetForm();

            GetListaEsiti();
            GetListaMotivazioni();
        }

        #region Methods

        /// <summary>
        /// OperationStarted and OperationFinished bracket the whole save. Finished is sent whether
        /// validation passes or fails. For example, with no outcome chosen, CheckForm shows the
        /// alert, nothing is written to the audit, and only the two messages are sent.
        /// </summary>
        async Task ExecuteSaveCommand()
        {
            OutputMessage = string.Empty;
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());

            await FunctionsHelper.Log(nameof(ExecuteSaveCommand), string.Empty);

            if (CheckForm())
            {
                // Marked signed before the audit fields are written and the state is updated.
                IsSigned = true;

                Audit.FirmaAudit = PathFirmaString;
                Audit.IdEsito = EsitoSelezionato.ID;
                Audit.InviaMail = InviaMailSelezionato;

                // The new-audit fields, including DataCompletamento, are copied only when this
                // flag is on. Otherwise the audit keeps its earlier values for them.
                if (NuovoAuditInCompletamentoVisibile)
                {
                    Audit.NuovaDescrizione = Testo;
                    Audit.IdNuovoMotivo = MotivazioneSelezionata?.ID;
                    Audit.NuovoAudit = NuovoAuditSelezionato;
                    Audit.DuplicaRisposte = CopiaRisposteSelezionato;
                    Audit.DuplicaAllegati = CopiaAllegatiSelezionato;
                    Audit.DataCompletamento = DateTime.Now;
                    // The date string was produced in Constants.DateTimeFormat and is parsed back
                    // in that format. An empty string leaves the previous date on the audit.
                    if (!String.IsNullOrEmpty(DataNuovoAsString))
                        Audit.DataNuovoAudit = DateTime.ParseExact(DataNuovoAsString, Constants.DateTimeFormat, CultureInfo.CurrentCulture);
                }

                // The state is written as Completato before the success message and the navigation
                // to the home page.
                await FunctionsHelper.UpdateStatoAudit(Audit, (int)AuditStato.Completato);

                OutputMessage = AppResources.StringCompletamentoOk;

                MessagingCenter.Send(this, Messages.HomePage.ToString());
            }

            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// Reset reloads the form, outcomes and reasons from the database without touching the
        /// visibilities.
        /// </summary>
        async void ExecuteResetCommand()
        {
            await FunctionsHelper.Log(nameof(ExecuteResetCommand), string.Empty);

            SvuotaForm();
        }

        void ExecuteOpenPickerCommand()
        {
            MessagingCenter.Send(this, Messages.OpenPicker.ToString());
        }

        void ExecuteDataNuovoCommand(ObservableCollection<object> obj)
        {
            // The three picker values (day, month key, year) are read as a date, then stored in
            // Constants.DateTimeFormat. The save step parses this same
            // string back, so both formats must stay compatible.
            DataNuovoAsString = Controls.CustomDatePicker.ToDate(obj[0], obj[1], obj[2]).ToString(Constants.DateTimeFormat);
        }

        /// <summary>
        /// The file name is built from the audit id and the FirmaCompletamento attachment type. A
        /// second signature for the same audit therefore targets the same path, and
        /// File.WriteAllBytes replaces the existing file. The popup is closed only after the file
        /// is written and the preview is set.
        /// </summary>
        async Task ExecuteSaveFirmaCommand(Stream stream)
        {
            await FunctionsHelper.Log(nameof(ExecuteSaveFirmaCommand), string.Empty);

            string fileName = AttachHelper.SetAttachFileName(Audit.IdAudit, EnumTipoAllegato.FirmaCompletamento, "");
            PathFirmaString = System.IO.Path.Combine(AttachHelper.SetAttachFolder(), fileName);

            byte[] imageAsBytes = AttachHelper.GetBytesFromStream(stream);

            System.IO.File.WriteAllBytes(PathFirmaString, imageAsBytes);

            PathFirma = ImageSource.FromFile(PathFirmaString);
            IsSigned = true;
            FirmaVisibile = false;

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// The popup receives this view model, so its save action can reach SaveFirmaCommand here.
        /// </summary>
        async Task ExecuteOpenSignCommand()
        {
            await FunctionsHelper.Log(nameof(ExecuteOpenSignCommand), string.Empty);

            var popup = new PopupFirmaCompletamentoPage(this);
            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// After the sync the database may have changed, so visibilities, form defaults and both
        /// lists are read again. Values the user entered are replaced.
        /// </summary>
        async Task ExecuteSyncCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());

            await FunctionsHelper.Log(nameof(ExecuteSyncCommand), string.Empty);

            await ToggleSync(() => SyncDB(false));

            SetVisibilities();
            SetForm();

            GetListaEsiti();
            GetListaMotivazioni();

            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// The form stays enabled only while the audit's state is below Completato, so a completed
        /// audit opens read-only. The base SetVisibilities(id) runs first, and the assignments
        /// below then hide every toolbar item listed, overriding whatever it set.
        /// </summary>
        void SetVisibilities()
        {
            IsEnabled = Audit.IdStato < (int)AuditStato.Completato;
            SetVisibilities(Audit.IdAudit);

            AddAuditVisible = false;
            SearchVisible = false;
            RispostaMultiplaVisible = false;
            FilterHomeVisible = false;
            CompletaVisible = false;
            FilterVisible = false;
            AddDomandaVisible = false;
            DettaglioAuditVisible = false;
            StampaVisible = false;
            ListaLavoriVisible = false;
            ListaLavoriCompletaVisible = false;
            NotificaListaLavoriVisible = false;
            ConvalidaVisible = false;
            AggiungiAllegatoVisible = false;
            AggiungiAllegatoFSVisible = false;
            AggiungiAllegatoBarcodeVisible = false;
            AggiungiAllegatoFotoVisible = false;
            AggiungiAllegatoDisegnoVisible = false;
            AggiungiAllegatoVideoVisible = false;
            AggiungiAllegatoAudioVisible = false;
            AggiungiAllegatoEvidenzaVisible = false;
            AggiungiAllegatoTabellaVisible = false;
            AggiungiAllegatoDocumentiVisible = false;
            AggiungiAllegatoMappaVisible = false;
        }

        /// <summary>
        /// Public so the page can clear the form; it reloads defaults and lists the same way the
        /// constructor does.
        /// </summary>
        public void SvuotaForm()
        {
            SetForm();
            GetListaEsiti();
            GetListaMotivazioni();
        }

        /// <summary>
        /// Every check runs, and each failure overwrites OutputMessage, so only the last failing
        /// message is shown. For example, with no outcome and missing attachments, the attachments
        /// message appears. IsEnabled is turned back on only on failure; on success it stays false
        /// while the save goes on.
        /// </summary>
        bool CheckForm()
        {
            var isOk = true;

            IsEnabled = false;
            OutputMessage = string.Empty;

            if (EsitoSelezionato == null)
            {
                OutputMessage = AppResources.StringMessaggioErroreCompletamento1;
                isOk = false;
            }

            if (NuovoAuditInCompletamentoVisibile)
            {
                if (NuovoAuditSelezionato && String.IsNullOrEmpty(Testo))
                {
                    OutputMessage = AppResources.StringMessaggioErroreCompletamento2;
                    isOk = false;
                }

                // The reason is required only when a new audit is chosen and exactly one reason
                // exists. With several reasons this check is skipped.
                if (NuovoAuditSelezionato && MotiviAudit.Count == 1 && MotivazioneSelezionata == null)
                {
                    OutputMessage = AppResources.StringMessaggioErroreCompletamento3;
                    isOk = false;
                }
            }

            // Any required media still missing for this audit blocks completion.
            if (App.Database.ContaMultimediaMancanti(Audit.IdAudit) > 0)
            {
                OutputMessage = AppResources.StringMessaggioAllegatiObbligatori;
                isOk = false;
            }

            if (!isOk)
            {
                IsEnabled = true;
                MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), OutputMessage);
            }

            return isOk;
        }

        /// <summary>
        /// The defaults are applied only when exactly one reason exists. With zero or several
        /// reasons, the checkboxes, Testo and the date keep whatever values they had. The signature
        /// and outcome are always reset.
        /// </summary>
        void SetForm()
        {
            // This is true only when the global parameter exists and its boolean value is exactly
            // true.
            FirmaVisibile = App.Database.GetParametroGlobale(Constants.ConstFirmaAudit)?.ValoreParametroBool == true;

            MotiviAudit = App.Database.GetAuditMotivi(Audit.IdAudit);

            Motivo = MotiviAudit.FirstOrDefault();

            if (MotiviAudit.Count == 1)
            {
                InviaMailSelezionato = Motivo.InvioComunicazione == true;
                // Each new-audit option needs both the reason's flag and the new-audit section to
                // be visible.
                NuovoAuditSelezionato = Motivo.AuditNuovo == true && NuovoAuditInCompletamentoVisibile;
                CopiaAllegatiSelezionato = Motivo.AllegatiNuovo == true && NuovoAuditInCompletamentoVisibile;
                CopiaRisposteSelezionato = Motivo.RisposteNuovo == true && NuovoAuditInCompletamentoVisibile;
                Testo = Audit.DescAudit;

                // When GgNuovo is null or 0, the date is today plus 7 days. Otherwise it is the
                // audit start plus GgNuovo days; for example, GgNuovo 30 gives the start date plus
                // 30 days.
                var dataNuovoValue = Motivo.GgNuovo == null || Motivo.GgNuovo == 0 ? DateTime.Now.AddDays(7) : Audit.DataInizioAudit.AddDays((double)Motivo.GgNuovo);
                DataNuovo.Clear();
                // Days below 10 get a leading zero, so day 5 becomes "05" to match the picker's
                // day column.
                DataNuovo.Add(dataNuovoValue.Day < 10 ? "0" + dataNuovoValue.Day : dataNuovoValue.Day.ToString());
                // At most the first three letters of the current culture's month name are kept, for
                // the picker's month column. ExecuteDataNuovoCommand reads it back by the same key.
                DataNuovo.Add(Controls.CustomDatePicker.MonthKey(dataNuovoValue.Month));
                DataNuovo.Add(dataNuovoValue.Year.ToString());

                // The three column values are turned back into the string the save step parses, so
                // the date is saved even if the picker is never touched.
                DataNuovoAsString = Controls.CustomDatePicker.ToDate(DataNuovo[0], DataNuovo[1], DataNuovo[2]).ToString(Constants.DateTimeFormat);
            }

            // Only the preview and the stored path are cleared; a signature file already written
            // stays on disk.
            PathFirma = null;
            PathFirmaString = string.Empty;

            IsSigned = false;

            EsitoSelezionato = null;
        }

        /// <summary>
        /// Outcomes for this audit become picker items with the outcome id and description. A new
        /// collection replaces the old one, so the binding is notified through the property setter.
        /// </summary>
        void GetListaEsiti()
        {
            var items = new List<ComboboxItem>();

            var tipi = App.Database.GetListaEsiti(Audit.IdAudit);

            foreach (var item in tipi)
                items.Add(new ComboboxItem { ID = item.IdEsito, Name = item.DesEsito });

            ListaEsiti = new ObservableCollection<ComboboxItem>(items);
        }

        /// <summary>
        /// Builds the new-reason picker items and preselects the one whose id equals the default
        /// reason's IdMotivazioneAuditNuovo. Motivo is read with a null-safe access, so with no
        /// reasons nothing is preselected.
        /// </summary>
        void GetListaMotivazioni()
        {
            var items = new List<ComboboxItem>();
            var motivazioni = App.Database.GetMotivazioni(Audit.IdAudit);

            foreach (var item in motivazioni)
            {
                var comboBoxItem = new ComboboxItem { ID = item.IdMotivazione, Name = item.DescMotivazione };
                if (item.IdMotivazione == Motivo?.IdMotivazioneAuditNuovo)
                    MotivazioneSelezionata = comboBoxItem;
                items.Add(comboBoxItem);
            }

            ListaNuoveMotivazioni = new ObservableCollection<ComboboxItem>(items);
        }

        #endregion
    }
}
