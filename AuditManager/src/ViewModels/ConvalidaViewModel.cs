/*
 * Drives the page where an audit's questions are validated and signed. The constructor stores the
 * navigation parameter and its Audit, wires the commands and applies visibility flags; the lists
 * start empty and are filled by GetDomande, GetFirmeAuditPersone and GetFirme, in that order
 * inside ExecuteSyncCommand. GetFirmeAuditPersone must run before GetFirme, because each signature
 * slot keeps the people collection that exists when it is built. Saving pairs every grouped
 * question row with every slot in ListaFirmeDisponibili by index, writes the signature rows, then
 * clears DaFirmare on the questions and sends GoBack.
 */
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using AuditManager.Views;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class ConvalidaViewModel : BaseViewModel
    {
        #region Fields

        private Audit audit;
        private ObservableCollection<ViewAuditConvalidaFirme> listaDomande;
        private ObservableCollection<ConvalidaFirmaItem> listaFirmeDisponibili;
        /// <summary>
        /// People of the audit who have a stored signature; every slot built by GetFirme holds a
        /// reference to the collection current at that moment.
        /// </summary>
        private ObservableCollection<AuditPersone> firmeAuditPersone;

        #endregion

        #region Properties

        public Audit Audit
        {
            get => audit;
            set { audit = value; OnPropertyChanged(nameof(Audit)); }
        }

        public ObservableCollection<ViewAuditConvalidaFirme> ListaDomande
        {
            get => listaDomande;
            set { listaDomande = value; OnPropertyChanged(nameof(ListaDomande)); }
        }

        public ObservableCollection<ConvalidaFirmaItem> ListaFirmeDisponibili
        {
            get => listaFirmeDisponibili;
            set { listaFirmeDisponibili = value; OnPropertyChanged(nameof(ListaFirmeDisponibili)); }
        }

        public ObservableCollection<AuditPersone> FirmeAuditPersone
        {
            get => firmeAuditPersone;
            set { firmeAuditPersone = value; OnPropertyChanged(nameof(FirmeAuditPersone)); }
        }

        /// <summary>
        /// Kept so the attachments popup receives the same checklist, category, question and origin
        /// context this page was opened with.
        /// </summary>
        private NavigationParameterModel Parametro { get; set; }

        #endregion

        #region Command

        public Command<int> ListaAllegatiCommand { get; set; }

        public Command SaveCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets nothing: Audit stays null and the commands stay unset.
        /// </summary>
        public ConvalidaViewModel()
        {

        }

        public ConvalidaViewModel(NavigationParameterModel navigationParameter)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;
            Parametro = navigationParameter;
            Audit = navigationParameter.Audit;
            // Backing fields are set directly, so no change notification fires; bindings see empty
            // collections until the loaders replace them through the properties.
            listaDomande = new ObservableCollection<ViewAuditConvalidaFirme>();
            listaFirmeDisponibili = new ObservableCollection<ConvalidaFirmaItem>();
            firmeAuditPersone = new ObservableCollection<AuditPersone>();

            ListaAllegatiCommand = new Command<int>(async id => await ExecuteListaAllegatiCommand(id));

            SaveCommand = new Command(async () => await ExecuteSaveCommand());

            SyncCommand = new Command(async () => await ExecuteSyncCommand());

            SetVisibilities();
        }

        #endregion

        #region Methods

        public void SetVisibilities()
        {
            // Editing is allowed only while the audit status is numerically below Completato, so a
            // completed audit or any later state is read-only.
            IsEnabled = Audit.IdStato < (int)StatoAudit.Completato;

            // The shared overload runs first; the assignments below come after it so these toggles
            // end false on this page whatever it set.
            SetVisibilities(Audit.IdAudit);

            AddAuditVisible = false;
            SearchVisible = false;
            FilterVisible = false;
            DettaglioAuditVisible = false;
            AllegatoPrincipaleVisible = false;
            CompletaVisible = false;
            ListaLavoriVisible = false;
            ListaLavoriCompletaVisible = false;
            NotificaListaLavoriVisible = false;
            StampaVisible = false;
        }

        public void GetDomande()
        {
            // Rows whose TestoDettaglio is null or empty skip the formatting below and keep the
            // TestoCompleto they were loaded with.
            var lista = App.Database.GetDomandeConvalida(Audit.IdAudit);

            foreach (var item in lista)
            {
                if (!string.IsNullOrEmpty(item.TestoDettaglio))
                {
                    // Multi-field answers store labels in PlaceholderTestoNc and values in
                    // TestoDettaglio, both separated by "|". Example: labels "A|B", text "x||",
                    // count 2 gives values ["x","",""] and TestoCompleto "<b>A</b>: x - <b>B</b>:
                    // ".
                    if (item.NrCampiTestoNc > 1)
                    {
                        var campi = item.PlaceholderTestoNc?.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                        var valori = item.TestoDettaglio?.Split(new string[] { "|" }, StringSplitOptions.None);

                        // There are four slots because the switch renders at most four fields.
                        // Counts above four leave TestoCompleto unset. Empty segments are kept so
                        // values stay under their labels, values beyond four are ignored, and
                        // missing values render as empty.
                        var valoriCodificati = new string[4];
                        // Math.Min bounds the copy on both sides: six values fill only the four
                        // slots, while two values leave slots 2 and 3 null, which interpolate as
                        // empty text.
                        for (int i = 0; i < Math.Min(valori.Length, valoriCodificati.Length); i++)
                        {
                            valoriCodificati[i] = WebUtility.HtmlEncode(valori[i]);
                        }

                        switch (item.NrCampiTestoNc)
                        {
                            case 1:
                                item.TestoCompleto = $"<b>{campi[0]}</b>: {valoriCodificati[0]}";
                                break;
                            case 2:
                                item.TestoCompleto = $"<b>{campi[0]}</b>: {valoriCodificati[0]} - <b>{campi[1]}</b>: {valoriCodificati[1]}";
                                break;
                            case 3:
                                item.TestoCompleto = $"<b>{campi[0]}</b>: {valoriCodificati[0]} - <b>{campi[1]}</b>: {valoriCodificati[1]} - <b>{campi[2]}</b>: {valoriCodificati[2]}";
                                break;
                            case 4:
                                item.TestoCompleto = $"<b>{campi[0]}</b>: {valoriCodificati[0]} - <b>{campi[1]}</b>: {valoriCodificati[1]} - <b>{campi[2]}</b>: {valoriCodificati[2]} - <b>{campi[3]}</b>: {valoriCodificati[3]}";
                                break;

                            default:
                                break;
                        }
                    }
                    else
                    {
                        // A count of one or less shows the whole text HTML-encoded, without any
                        // label.
                        item.TestoCompleto = WebUtility.HtmlEncode(item.TestoDettaglio);
                    }
                }
            }

            // Replacing the collection through the property raises change notification for the
            // bound list before OperationFinished is sent.
            ListaDomande = new ObservableCollection<ViewAuditConvalidaFirme>(lista);

            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        public void GetFirme()
        {
            // NrFirme decides how many slots exist; a value of zero or less yields an empty list.
            int max = Audit.NrFirme;

            var placeholderFirme = Audit.PlaceholderFirme.Split(new char[] { '|' }, StringSplitOptions.None);

            var firme = new List<ConvalidaFirmaItem>();

            // NrFirme drives the slot count and PlaceholderFirme supplies one label per slot.
            // Empty segments keep their slot; fewer than NrFirme labels throws when the labels are
            // read by index.
            for (int i = 0; i < max; i++)
            {
                var firma = new ConvalidaFirmaItem
                {
                    Posizione = i,
                    Testo = placeholderFirme[i],
                    Icona = FunctionsHelper.SetImageSource(Constants.ImmagineFirmaVuota),
                    Immagine = null,
                    IdAudit = Audit.IdAudit,
                    FirmeAuditPersone = FirmeAuditPersone
                };

                // The command receives the slot's Posizione, and ExecuteOpenSignCommand finds the
                // slot again by that value, which runs from 0 to NrFirme - 1.
                firma.OpenSignCommand = new Command<int>(async p => await ExecuteOpenSignCommand(p));

                firme.Add(firma);
            }

            ListaFirmeDisponibili = new ObservableCollection<ConvalidaFirmaItem>(firme);
        }

        public void GetFirmeAuditPersone()
        {
            var persone = App.Database.GetPersoneFromIdAudit(Audit.IdAudit);

            foreach (var item in persone)
            {
                // The display name is built before filtering, so the sort key below is always set.
                item.NomeCognome = $"{item.Nome} {item.Cognome}";
            }

            // Only people with a Firma that is neither null nor empty are listed, sorted by the
            // display name built just above.
            FirmeAuditPersone = new ObservableCollection<AuditPersone>(persone.Where(w => !string.IsNullOrEmpty(w.Firma)).OrderBy(o => o.NomeCognome).ToList());
        }

        #endregion

        #region ExecuteCommands

        /// <summary>
        /// The id is a PkidDettaglio: it loads that answer detail for the popup and takes the popup
        /// title from the first ListaDomande row with the same PkidDettaglio.
        /// </summary>
        private async Task ExecuteListaAllegatiCommand(int id)
        {
            await FunctionsHelper.Log(nameof(ExecuteListaAllegatiCommand), id.ToString(), true);

            var dettaglio = App.Database.GetAuditRispostaDettaglio(id);

            var page = new PopupListaAllegatiPage(new NavigationParameterModel()
            {
                Audit = Parametro.Audit,
                Checklist = Parametro.Checklist,
                Categoria = Parametro.Categoria,
                Domanda = Parametro.Domanda,
                Dettaglio = new AuditRisposteDettaglio[] { dettaglio },
                NavigationFrom = Parametro.NavigationFrom,
                DoAction = false,
                Titolo = ListaDomande.Where(w => w.PkidDettaglio == id).FirstOrDefault().TestoCompleto
            });

            await PopupNavigation.Instance.PushAsync(page);
        }

        private async Task ExecuteOpenSignCommand(int posizione)
        {
            await FunctionsHelper.Log(nameof(ExecuteOpenSignCommand), posizione.ToString(), true);

            // Hands the slot object itself to the popup, so anything the popup sets on it, such as
            // PathImmagine, is what ExecuteSaveCommand later reads.
            var page = new PopupFirmePage(ListaFirmeDisponibili.Where(w => w.Posizione == posizione).FirstOrDefault());

            await PopupNavigation.Instance.PushAsync(page);
        }

        private async Task ExecuteSaveCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());

            await FunctionsHelper.Log(nameof(ExecuteSaveCommand), string.Empty, true);

            var firmeRisposte = new List<AuditRisposteFirme>();

            // This local hides the listaDomande field inside the method; the loop below reads the
            // ListaDomande property, while this list collects the question records to update.
            var listaDomande = new List<AuditDomandeRisposte>();

            // Grouping by answer GUID and question id turns several rows for the same answer and
            // question into one set of signatures. Example: three groups with NrFirme 2 produce
            // six AuditRisposteFirme rows.
            foreach (var item in ListaDomande.GroupBy(g => new { g.IdRispostaGuid, g.PkidDomanda }).ToList())
            {
                int max = this.Audit.NrFirme;

                // Slot i of ListaFirmeDisponibili is read by index, so this relies on GetFirme
                // having built NrFirme slots in position order.
                for (int i = 0; i < max; i++)
                {
                    var firma = new AuditRisposteFirme
                    {
                        Attivo = true,
                        DataCreazione = DateTime.Now,
                        IdAudit = Audit.IdAudit,
                        IdRispostaFirma = Guid.NewGuid(),
                        IdRispostaGuid = item.Key.IdRispostaGuid,
                        IdUtenteFirma = Settings.UserId,
                        IsValid = true,
                        PathFirma = !string.IsNullOrEmpty(ListaFirmeDisponibili[i].PathImmagine) ? ListaFirmeDisponibili[i].PathImmagine : Constants.PlaceholderFirmaVuota,
                        FirmaScaricata = true,
                        PlaceholderFirma = ListaFirmeDisponibili[i].Testo,
                        Sincronizzato = false
                    };

                    firmeRisposte.Add(firma);
                }

                var domanda = App.Database.GetAuditDomanda(item.Key.PkidDomanda);

                // Each question gets DaFirmare set to false in memory here and is written only
                // after the insert below.
                domanda.DaFirmare = false;

                listaDomande.Add(domanda);
            }

            int count = 0;

            if (firmeRisposte.Count() > 0)
            {
                count = await App.Database.InsertAuditRisposteFirmeList(firmeRisposte);
            }

            // Questions are updated only when the insert reported at least one row; with zero, no
            // question is marked as signed, but GoBack is still sent.
            if (count > 0 && listaDomande.Count() > 0)
            {
                foreach (var d in listaDomande)
                {
                    App.Database.UpdateAuditDomandeRisposte(d, false);
                }
            }

            MessagingCenter.Send(this, Messages.GoBack.ToString());
        }

        private async Task ExecuteSyncCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());

            await FunctionsHelper.Log(nameof(ExecuteSyncCommand), string.Empty, true);

            // After the sync, the flags and all three lists are rebuilt. GetFirmeAuditPersone runs
            // before GetFirme so the new slots reference the refreshed people collection.
            await ToggleSync(() => SyncDB(false));

            SetVisibilities();

            GetDomande();

            GetFirmeAuditPersone();

            GetFirme();

            MessagingCenter.Send(this, Messages.OperationFinished.ToString());
        }

        #endregion
    }
}
