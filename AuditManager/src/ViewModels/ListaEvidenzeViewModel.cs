/*
 * Backs a popup that lists the evidence attachments of one audit answer, lets the user open one
 * for editing, and lets them delete one. Only the constructor that takes a question row sets up
 * the commands, and GetAllegati must then be called to load the list and the audit, checklist and
 * category. Opening an attachment and deleting one both act on the evidence list held in memory.
 * Deleting also refreshes that list, and it closes the popup once the list is empty.
 */
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Views;
using AuditManager.Shared.Extensions;
using HtmlAgilityPack;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class ListaEvidenzeViewModel : BaseViewModel
    {
        #region Parametri
        ViewAuditDomandeRisposte domanda;
        public ViewAuditDomandeRisposte Domanda
        {
            get { return domanda; }
            set
            {
                domanda = value;
                OnPropertyChanged(nameof(Domanda));
            }
        }

        string testo;
        public string Testo
        {
            get { return testo; }
            set
            {
                testo = value;
                OnPropertyChanged(nameof(Testo));
            }
        }
        #endregion

        #region Lista
        ObservableCollection<AuditEvidenze> listaEvidenze;
        public ObservableCollection<AuditEvidenze> ListaEvidenze
        {
            get { return listaEvidenze; }
            set
            {
                listaEvidenze = value;
                OnPropertyChanged(nameof(ListaEvidenze));
            }
        }
        #endregion

        #region Commands
        AuditManager.Models.Tables.Audit Audit { get; set; }
        AuditManager.Models.Tables.AuditChecklist Checklist { get; set; }
        AuditManager.Models.Tables.AuditCategorie Categoria { get; set; }
        public Command<Guid> OpenAttachCommand { get; set; }
        public Command<Guid> DeleteAttachCommand { get; set; }
        #endregion
        #region Costruttori
        public ListaEvidenzeViewModel()
        {
        }
        public ListaEvidenzeViewModel(ViewAuditDomandeRisposte parametro) : this()
        {
            Domanda = parametro;
            InitConfig();
        }
        #endregion

        #region Metodi       
        void InitConfig()
        {
            // Sets the field without raising a change notification; GetAllegati later replaces it
            // through the property, which does notify.
            listaEvidenze = new ObservableCollection<AuditEvidenze>();
            OpenAttachCommand = new Command<Guid>(async (Guid id) => await ExecuteOpenAttachCommand(id));
            DeleteAttachCommand = new Command<Guid>(async (Guid id) => await ExecuteDeleteAttachCommand(id));
        }

        public void GetAllegati()
        {
            // Reloads from the database on each call, so GetAllegati is also the refresh step
            // after a delete.
            List<AuditEvidenze> lista = App.Database.GetListAuditEvidenze(Domanda.IdAudit, Domanda.IdRispostaGuid);
            foreach (AuditEvidenze item in lista)
            {
                HtmlDocument h = new HtmlDocument();
                // The attachment is parsed as HTML so that InnerText gives a preview with the tags
                // stripped.
                h.LoadHtml(item.Allegato);
                item.TestoAllegato = h.DocumentNode.InnerText;
                // The text is cut to 40 characters only when it is longer, but " ..." is always
                // added. A 10-character text becomes 14 characters, and a 60-character text
                // becomes 44.
                if (item.TestoAllegato.Length > 40)
                    item.TestoAllegato = item.TestoAllegato.Substring(0, 40);
                item.TestoAllegato = item.TestoAllegato + " ...";
            }
            GetAuditAndCategoria(Domanda.IdAudit, Domanda.IdRispostaGuid, Domanda.Testo, lista);
        }

        void GetAuditAndCategoria(int idAudit, Guid idRisposta, string testo, List<AuditEvidenze> lista)
        {
            Testo = testo;
            ListaEvidenze = new ObservableCollection<AuditEvidenze>(lista);
            // The audit is fetched again on every load, so the text changes below apply to a fresh
            // object each time.
            Audit = App.Database.GetAudit(idAudit);
            Audit.BloccoApp1 = Audit.BloccoApp1.ReplaceNewlines(" - ");
            // BloccoApp4 is rebuilt from BloccoApp2 and BloccoApp3 rather than read, and its
            // newlines become " - " like those in BloccoApp1.
            Audit.BloccoApp4 = Audit.BloccoApp2 + " - " + Audit.BloccoApp3;
            Audit.BloccoApp4 = Audit.BloccoApp4.ReplaceNewlines(" - ");
            Checklist = App.Database.GetAuditChecklist(idAudit, Domanda.IdChecklist);
            Categoria = App.Database.GetAuditCategoriaByRispostaGuid(idAudit, idRisposta);
            // Editing is off once the audit has reached Eseguito or a later state, and also when
            // no category matches the answer. Otherwise editing is allowed unless the category is
            // read-only.
            IsEnabled = (Audit.IdStato >= (int)StatoAudit.Eseguito) ? false : Categoria == null ? false : !Categoria.Readonly;
        }
        #endregion

        #region Metodi Commands

        async Task AddNcEvidenza(AuditEvidenze evidenza)
        {
            NavigationParameterModel parameterModel = new NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = Checklist,
                Categoria = Categoria,
                Domanda = Domanda,
                Evidenza = evidenza,
                NavigationFrom = NavigationFrom.Domanda,
                Dettaglio = null,
                TargetType = typeof(DettaglioConEvidenzaPage)
            };
            // Closes the open popup, if there is one, before asking for navigation. The page
            // change itself is left to whichever subscriber handles the AttachEvidenza message.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync();
            MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AttachEvidenza.ToString(), parameterModel);
        }

        private async Task ExecuteOpenAttachCommand(Guid id)
        {
            await FunctionsHelper.Log(nameof(ExecuteOpenAttachCommand), id.ToString());
            // Looks the id up only in the list already loaded; an unknown id makes the command do
            // nothing.
            AuditEvidenze evidenza = ListaEvidenze.Where(w => w.IdEvidenza == id).FirstOrDefault();
            if (evidenza == null)
                return;
            await AddNcEvidenza(evidenza);
        }
        private async Task ExecuteDeleteAttachCommand(Guid id)
        {
            await FunctionsHelper.Log(nameof(ExecuteDeleteAttachCommand), id.ToString());
            AuditEvidenze evidenza = ListaEvidenze.Where(w => w.IdEvidenza == id).FirstOrDefault();
            if (evidenza == null)
                return;

            // After the user confirms, the steps run in order. The row is deleted, related
            // duplicated evidence is searched for with the "DEL" action, the audit is set back to
            // InEsecuzione, and the answer's signatures are updated. Only then is the list
            // reloaded, so it reflects the deletion.
            if (await App.ShowConfirmAlert(ConfermaCancellazione))
            {
                App.Database.DeleteAuditEvidenza(evidenza);
                await DuplicazioneHelper.CercaEvidenzeDaDuplicare(evidenza.IdAudit, evidenza.IdEvidenza, evidenza.IdRispostaGuid, "DEL");
                await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.InEsecuzione);
                await App.Database.UpdateSignaturesAsync(evidenza.IdRispostaGuid);
                GetAllegati();
                // When the last evidence is gone, the popup closes and listeners are told to
                // refresh their lists.
                if (ListaEvidenze.Count == 0)
                {
                    await PopupNavigation.Instance.PopAsync();
                    MessagingCenter.Send(this, Messages.RefreshListMessage.ToString());
                }
            }
        }
        #endregion
    }
}
