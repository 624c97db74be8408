/*
 * Builds the audit detail screen from a navigation parameter and fills its tabs on demand. The
 * constructor reads the audit, sets one visibility flag per label value and starts every list
 * empty, which is what lets each loader query the database on its first call. GetPage runs the
 * attachment, people and service loaders one after another and then ends the busy state; charts
 * load separately through GetGrafici. List taps arrive as Syncfusion tap arguments and open either
 * a map popup or an attachment. Completion builds a parameter marked as coming from this screen
 * and passes it to CheckCompletaENaviga.
 */
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using Plugin.Vibrate.Abstractions;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace AuditManager.ViewModels
{
    /// <summary>
    /// View model for the audit detail screen: labels, attachments, maps, people, services and
    /// charts, each loaded lazily and only once per instance.
    /// </summary>
    public class AuditDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Set once from the navigation parameter; the visibility rules, the label flags and every
        /// loader read IdAudit or IdStato from it, so it must be non-null before any of them run.
        /// </summary>
        AuditManager.Models.Tables.Audit audit;
        AuditManager.Models.Tables.AuditChecklist checklist;
        int tabItemSelezionato;
        /// <summary>
        /// One flag per label value, ValEtichetta1 to ValEtichetta12; each is set only in the
        /// constructor, so assigning a different Audit later does not refresh them.
        /// </summary>
        bool etichettaVisibile1;
        bool etichettaVisibile2;
        bool etichettaVisibile3;
        bool etichettaVisibile4;
        bool etichettaVisibile5;
        bool etichettaVisibile6;
        bool etichettaVisibile7;
        bool etichettaVisibile8;
        bool etichettaVisibile9;
        bool etichettaVisibile10;
        bool etichettaVisibile11;
        bool etichettaVisibile12;
        /// <summary>
        /// These lists start as empty collections, and emptiness is the only loaded check, so a
        /// list that is still empty after loading is fetched again on the next call.
        /// </summary>
        ObservableCollection<AuditAllegati> listaAllegati;
        ObservableCollection<AuditorDetail> listaPersone;
        ObservableCollection<AuditServizi> listaServizi;
        ObservableCollection<AuditAllegati> listaMappe;
        bool isThirdChartVisible;
        bool isFourthChartVisible;
        /// <summary>
        /// GetGrafici fetches chart data whenever this model's IsViewModelLoaded is false; the
        /// constructor creates it with that flag cleared.
        /// </summary>
        ChartViewModel modelloGrafico;

        public AuditManager.Models.Tables.Audit Audit
        {
            get => audit;
            set
            {
                audit = value;
                OnPropertyChanged("Audit");
            }
        }
        public AuditManager.Models.Tables.AuditChecklist Checklist
        {
            get => checklist;
            set
            {
                checklist = value;
                OnPropertyChanged("Checklist");
            }
        }
        public int TabItemSelezionato
        {
            get => tabItemSelezionato;
            set
            {
                tabItemSelezionato = value;
                OnPropertyChanged("TabItemSelezionato");
            }
        }
        public bool EtichettaVisibile1
        {
            get => etichettaVisibile1;
            set
            {
                etichettaVisibile1 = value;
                OnPropertyChanged("EtichettaVisibile1");
            }
        }

        public bool EtichettaVisibile2
        {
            get => etichettaVisibile2;
            set
            {
                etichettaVisibile2 = value;
                OnPropertyChanged("EtichettaVisibile2");
            }
        }

        public bool EtichettaVisibile3
        {
            get => etichettaVisibile3;
            set
            {
                etichettaVisibile3 = value;
                OnPropertyChanged("EtichettaVisibile3");
            }
        }

        public bool EtichettaVisibile4
        {
            get => etichettaVisibile4;
            set
            {
                etichettaVisibile4 = value;
                OnPropertyChanged("EtichettaVisibile4");
            }
        }

        public bool EtichettaVisibile5
        {
            get => etichettaVisibile5;
            set
            {
                etichettaVisibile5 = value;
                OnPropertyChanged("EtichettaVisibile5");
            }
        }

        public bool EtichettaVisibile6
        {
            get => etichettaVisibile6;
            set
            {
                etichettaVisibile6 = value;
                OnPropertyChanged("EtichettaVisibile6");
            }
        }

        public bool EtichettaVisibile7
        {
            get => etichettaVisibile7;
            set
            {
                etichettaVisibile7 = value;
                OnPropertyChanged("EtichettaVisibile7");
            }
        }

        public bool EtichettaVisibile8
        {
            get => etichettaVisibile8;
            set
            {
                etichettaVisibile8 = value;
                OnPropertyChanged("EtichettaVisibile8");
            }
        }

        public bool EtichettaVisibile9
        {
            get => etichettaVisibile9;
            set
            {
                etichettaVisibile9 = value;
                OnPropertyChanged("EtichettaVisibile9");
            }
        }

        public bool EtichettaVisibile10
        {
            get => etichettaVisibile10;
            set
            {
                etichettaVisibile10 = value;
                OnPropertyChanged("EtichettaVisibile10");
            }
        }

        public bool EtichettaVisibile11
        {
            get => etichettaVisibile11;
            set
            {
                etichettaVisibile11 = value;
                OnPropertyChanged("EtichettaVisibile11");
            }
        }

        public bool EtichettaVisibile12
        {
            get => etichettaVisibile12;
            set
            {
                etichettaVisibile12 = value;
                OnPropertyChanged("EtichettaVisibile12");
            }
        }

        public ObservableCollection<AuditAllegati> ListaAllegati
        {
            get => listaAllegati;
            set
            {
                listaAllegati = value;
                OnPropertyChanged("ListaAllegati");
            }
        }

        public ObservableCollection<AuditorDetail> ListaPersone
        {
            get => listaPersone;
            set
            {
                listaPersone = value;
                OnPropertyChanged("ListaPersone");
            }
        }

        public ObservableCollection<AuditServizi> ListaServizi
        {
            get => listaServizi;
            set
            {
                listaServizi = value;
                OnPropertyChanged("ListaServizi");
            }
        }

        public ObservableCollection<AuditAllegati> ListaMappe
        {
            get => listaMappe;
            set
            {
                listaMappe = value;
                OnPropertyChanged("ListaMappe");
            }
        }

        public bool IsThirdChartVisible
        {
            get => isThirdChartVisible;
            set
            {
                isThirdChartVisible = value;
                OnPropertyChanged("IsThirdChartVisible");
            }
        }

        public bool IsFourthChartVisible
        {
            get => isFourthChartVisible;
            set
            {
                isFourthChartVisible = value;
                OnPropertyChanged("IsFourthChartVisible");
            }
        }

        public ChartViewModel ModelloGrafico
        {
            set
            {
                modelloGrafico = value;
                OnPropertyChanged("ModelloGrafico");
            }
            get => modelloGrafico;
        }

        /// <summary>
        /// Both handlers expect the tap event arguments of a Syncfusion list as their parameter;
        /// any other object, or a tapped item that is not an attachment, makes the command do
        /// nothing.
        /// </summary>
        public Command<object> OpenAllegatoCommand { get; set; }
        public Command<object> OpenMappaCommand { get; set; }
        /// <summary>
        /// The parameter must carry a non-null Audit, because SetVisibilities and the label flags
        /// read it before anything else happens.
        /// </summary>
        public AuditDetailViewModel(AuditManager.Models.NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;
            Audit = parametro.Audit;
            Checklist = parametro.Checklist;
            
            // Runs after Audit is assigned, since it reads the audit's state and id.
            SetVisibilities();

            // Each label row is shown only when its value is non-empty.
            EtichettaVisibile1 = !string.IsNullOrEmpty(Audit.ValEtichetta1);
            EtichettaVisibile2 = !string.IsNullOrEmpty(Audit.ValEtichetta2);
            EtichettaVisibile3 = !string.IsNullOrEmpty(Audit.ValEtichetta3);
            EtichettaVisibile4 = !string.IsNullOrEmpty(Audit.ValEtichetta4);
            EtichettaVisibile5 = !string.IsNullOrEmpty(Audit.ValEtichetta5);
            EtichettaVisibile6 = !string.IsNullOrEmpty(Audit.ValEtichetta6);
            EtichettaVisibile7 = !string.IsNullOrEmpty(Audit.ValEtichetta7);
            EtichettaVisibile8 = !string.IsNullOrEmpty(Audit.ValEtichetta8);
            EtichettaVisibile9 = !string.IsNullOrEmpty(Audit.ValEtichetta9);
            EtichettaVisibile10 = !string.IsNullOrEmpty(Audit.ValEtichetta10);
            EtichettaVisibile11 = !string.IsNullOrEmpty(Audit.ValEtichetta11);
            EtichettaVisibile12 = !string.IsNullOrEmpty(Audit.ValEtichetta12);

            // The lists are assigned to the backing fields, so no change notification fires; the
            // loaders replace them later through the properties.
            listaAllegati = new ObservableCollection<AuditAllegati>();
            listaPersone = new ObservableCollection<AuditorDetail>();
            listaServizi = new ObservableCollection<AuditServizi>();
            listaMappe = new ObservableCollection<AuditAllegati>();
            // The chart model starts unloaded; GetGrafici fetches its data on first request only.
            ModelloGrafico = new ChartViewModel(Audit) { IsViewModelLoaded = false };

            OpenAllegatoCommand = new Command<object>(async (obj) => await ExecuteOpenAllegatoCommand(obj));
            OpenMappaCommand = new Command<object>(async (obj) => await ExecuteOpenMappaCommand(obj));
            // The completion command has no can-execute condition; the audit state only affects
            // CompletaVisible.
            CompletaCommand = new Command(async () => await ExecuteCompletaCommand());
        }

        /// <summary>
        /// IsEnabled is computed first because CompletaVisible copies it at the end, after the
        /// per-audit rights overload has run.
        /// </summary>
        private void SetVisibilities()
        {
            // Completion is offered only while the audit state is below 4, the same limit used for
            // editing.
            IsEnabled = Audit.IdStato < (int)StatoAudit.Completato;
            // The user's rights for the audit first (indicators, completion); the flags below override the rest.
            SetVisibilities(Audit.IdAudit);
            AddAuditVisible = false;
            SearchVisible = false;
            RispostaMultiplaVisible = false;
            FilterHomeVisible = false;
            // Takes IsEnabled as it stands after the rights overload, so an audit whose state has
            // reached Completato ends up without a visible completion action here.
            CompletaVisible = IsEnabled;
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
        /// Splits the audit's attachments into ordinary files and maps by document type "Mappa".
        /// Both lists reload if either is empty, so an audit with no maps queries the database
        /// again on every call.
        /// </summary>
        public void GetAllegati()
        {
            if (ListaAllegati.Count == 0 || ListaMappe.Count == 0)
            {
                // A single query returns every attachment of the audit, and the split below
                // happens in memory.
                var temp = App.Database.GetListaAllegati(Audit.IdAudit);
                var allegati = new List<AuditAllegati>();
                var mappe = new List<AuditAllegati>();

                // The match against "Mappa" is exact and case-sensitive, and a null document type
                // is not equal to it, so such items land among the ordinary files.
                foreach (var alleg in temp.Where(w => w.TipoDocumento != "Mappa"))
                {
                    alleg.Icona = alleg.GetIcona();
                    // The creation date is turned into a string once here with the shared format
                    // and kept on the item for display.
                    alleg.DataCreazioneString = alleg.DataCreazione.ToString(Constants.DateTimeFormat);
                    allegati.Add(alleg);
                }

                foreach (var mappa in temp.Where(w => w.TipoDocumento == "Mappa"))
                {
                    mappa.Icona = mappa.GetImmagine();
                    // Drops the extension from the map's file name. A name without '.' is kept
                    // whole; for example "plan.v2.png" becomes
                    // "plan.v2".
                    var indicePunto = mappa.NomeAllegato.LastIndexOf('.');
                    // A name whose only dot is its first character, such as ".png", gives index 0
                    // and so an empty simple name.
                    mappa.NomeAllegatoSemplice = indicePunto >= 0 ? mappa.NomeAllegato.Substring(0, indicePunto) : mappa.NomeAllegato;
                    // Counts the answer details linked to this map through its file name, with one
                    // database query per map.
                    mappa.ContaDettagli = App.Database.GetListRisposteDettaglioFromMappatura(mappa.IdAudit, mappa.NomeAllegato).Count;
                    mappe.Add(mappa);
                }

                // Both lists are replaced through their properties, so each raises a change
                // notification; the previous collections are discarded, not cleared.
                ListaAllegati = new ObservableCollection<AuditAllegati>(allegati);
                ListaMappe = new ObservableCollection<AuditAllegati>(mappe);
            }
        }

        public void GetPersone()
        {
            // Queries only while the list is empty; an audit with no people therefore queries
            // again on every call.
            if (ListaPersone.Count == 0)
            {
                var temp = App.Database.GetListaPersone(Audit.IdAudit);
                // People without an image get a placeholder, so the list never shows an empty
                // picture.
                foreach (var persona in temp) { if (string.IsNullOrEmpty(persona.Immagine)) { persona.Immagine = FunctionsHelper.SetImageString("user_placeholder_square.png"); } }
                // The placeholder is written onto the loaded items themselves before they are
                // wrapped in the new collection.
                ListaPersone = new ObservableCollection<AuditorDetail>(temp);
            }
        }

        public void GetServizi()
        {
            // Same empty-means-unloaded rule as the other loaders: an audit with no services
            // repeats the query each time.
            if (ListaServizi.Count == 0) { ListaServizi = new ObservableCollection<AuditServizi>(App.Database.GetListaServizi(Audit.IdAudit)); }
        }

        /// <summary>
        /// Unlike the other loaders this one is asynchronous and is not part of GetPage, so callers
        /// await it on their own.
        /// </summary>
        public async Task GetGrafici()
        {
            if (!ModelloGrafico.IsViewModelLoaded) { await ModelloGrafico.GetChartData(); }
        }

        /// <summary>
        /// Loads every list except the charts, then signals the end of the busy state; charts are
        /// loaded separately and asynchronously through GetGrafici.
        /// </summary>
        public void GetPage()
        {
            // The three loaders run synchronously on the calling thread, one database query after
            // another; OperationFinished is sent only after all three return, and an exception in
            // any of them skips it.
            GetAllegati();
            GetPersone();
            GetServizi();
            MessagingCenter.Send(this,  Models.Messages.OperationFinished.ToString());
        }

        /// <summary>
        /// Fills only audit, checklist and the origin marker; callers add the target page type
        /// before navigating.
        /// </summary>
        AuditManager.Models.NavigationParameterModel GeneraParametro()
        {
            var parametro = new AuditManager.Models.NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = Checklist,
                NavigationFrom = NavigationFrom.Dettaglio,
            };
            return parametro;
        }

        /// <summary>
        /// Opens a tapped map in a popup. Taps that do not come from a Syncfusion list item, or
        /// that do not carry an attachment, are ignored.
        /// </summary>
        async System.Threading.Tasks.Task ExecuteOpenMappaCommand(object obj)
        {
            if (obj != null)
            {
                if (obj is ItemTappedEventArgs)
                {
                    ItemTappedEventArgs t = obj as ItemTappedEventArgs;
                    // ItemData is the bound element of the tapped row.
                    var o = t.ItemData;

                    if (o is AuditAllegati)
                    {
                        var allegato = o as AuditAllegati;
                        await FunctionsHelper.Log("ExecuteOpenMappaCommand", allegato.PKID.ToString());
                        // The popup is built around the tapped attachment object itself and pushed
                        // on the Rg popup stack.
                        var detailMappaturaPage = new Views.PopupDetailMappaturaPage(allegato);
                        await PopupNavigation.Instance.PushAsync(detailMappaturaPage);
                    }
                }
            }
        }

        /// <summary>
        /// Opens an attachment locally when it has been downloaded; otherwise it downloads the
        /// file, so a second tap is needed to view it.
        /// </summary>
        async System.Threading.Tasks.Task ExecuteOpenAllegatoCommand(object obj)
        {
            if (obj != null)
            {
                if (obj is ItemTappedEventArgs)
                {
                    ItemTappedEventArgs t = obj as ItemTappedEventArgs;
                    var o = t.ItemData;

                    if (o is AuditAllegati)
                    {
                        var allegato = o as AuditAllegati;
                        await FunctionsHelper.Log("ExecuteOpenAllegatoCommand", allegato.PKID.ToString());
                        // Attachments without a path are ignored.
                        if (!string.IsNullOrEmpty(allegato.PathAllegato))
                        {
                            // When the file is not downloaded and the device is offline, the tap
                            // does nothing and no message is shown.
                            if (!allegato.Scaricato && !Settings.IsDeviceConnected) { return; }
                            // The branch depends only on Scaricato; the viewer is resolved through
                            // DependencyService at each open, so a platform without an
                            // IDocumentViewer registration returns null and the call throws.
                            if (!allegato.Scaricato) { await FunctionsHelper.DownloadFile(allegato); }
                            else { DependencyService.Get<IDocumentViewer>().ShowDocumentFile(allegato.PathAllegato); }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the busy indicator, then hands the completion page parameter to
        /// CheckCompletaENaviga, which decides whether navigation happens and is expected to end
        /// the busy state.
        /// </summary>
        async System.Threading.Tasks.Task ExecuteCompletaCommand()
        {
           // OperationStarted is sent before the parameter is built; nothing in this method sends
           // OperationFinished.
           MessagingCenter.Send(this,  Models.Messages.OperationStarted.ToString());
            AuditManager.Models.NavigationParameterModel parametro;
            parametro = GeneraParametro();
            // TargetType is the page CheckCompletaENaviga opens when it decides to navigate; here
            // that is the completion page.
            parametro.TargetType = typeof(Views.CompletaAuditPage);
            await CheckCompletaENaviga(Audit.IdAudit, parametro);
        }
    }
}
