/*
 * Builds and manages the attachment list for one audit answer, either for a whole question (built
 * from a ViewAuditDomandeRisposte) or for a single answer detail (built from a
 * NavigationParameterModel). Loading merges stored attachments, evidences and, for a mapped
 * detail, a mapping entry into one list, then loads the audit, checklist and category and decides
 * whether editing is allowed. The commands open or download files, open evidences or the mapping
 * page by closing the popup and sending a navigation message, and delete entries after
 * confirmation before reloading through the same path used to load. The constructors only set up
 * commands, so the page must call GetAllegati or GetAllegatiDettaglio to fill the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Extensions;
using AuditManager.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class ListaAllegatiViewModel : BaseViewModel
    {
        private int pkidRispostaDettaglio;
        public int PkidRispostaDettaglio
        {
            get => pkidRispostaDettaglio;
            set
            {
                pkidRispostaDettaglio = value;
                OnPropertyChanged("PkidRispostaDettaglio");
            }
        }

        private AuditManager.Data.ViewAuditDomandeRisposte domanda;
        public AuditManager.Data.ViewAuditDomandeRisposte Domanda
        {
            get => domanda;
            set
            {
                domanda = value;
                OnPropertyChanged("Domanda");
            }
        }

        private Models.NavigationParameterModel parameterModel;
        public Models.NavigationParameterModel ParameterModel
        {
            get => parameterModel;
            set
            {
                parameterModel = value;
                OnPropertyChanged("ParameterModel");
            }
        }
        private string testo;
        public string Testo
        {
            get => testo;
            set
            {
                testo = value;
                OnPropertyChanged("Testo");
            }
        }

        private ObservableCollection<AuditAllegatiRisposta> listaAllegati;
        public ObservableCollection<AuditAllegatiRisposta> ListaAllegati
        {
            get => listaAllegati;
            set
            {
                listaAllegati = value;
                OnPropertyChanged("ListaAllegati");
            }
        }

        /// <summary>
        /// Loaded by GetAuditAndCategoria and reused when navigating to an evidence and when
        /// updating the audit state after a delete.
        /// </summary>
        private Models.Tables.Audit Audit { get; set; }
        private AuditChecklist Checklist { get; set; }
        private AuditCategorie Categoria { get; set; }
        private AuditRisposteDettaglio Dettaglio { get; set; }

        public Command<Guid> OpenAttachCommand { get; set; }
        public Command<Guid> DeleteAttachCommand { get; set; }
        public Command AddAttachMappaCommand { get; set; }

        /// <summary>
        /// Leaves the commands null, since only the other constructors call InitConfig.
        /// </summary>
        public ListaAllegatiViewModel()
        {
        }
        public ListaAllegatiViewModel(ViewAuditDomandeRisposte parametro)
        {
            Domanda = parametro;
            this.InitConfig();
        }

        public ListaAllegatiViewModel(NavigationParameterModel parametro)
        {
            this.ParameterModel = parametro;
            // Requires at least one detail in the parameter; only the first one is used.
            this.PkidRispostaDettaglio = this.ParameterModel.Dettaglio[0].PKID;
            this.InitConfig();
        }

        private void InitConfig()
        {
            // Sets the backing field without a notification; the bound list is replaced later by
            // GetAuditAndCategoria.
            listaAllegati = new ObservableCollection<AuditAllegatiRisposta>();

            OpenAttachCommand = new Command<Guid>(async (Guid id) => await ExecuteOpenAttachCommand(id));
            DeleteAttachCommand = new Command<Guid>(async (Guid id) => await ExecuteDeleteAttachCommand(id));
            AddAttachMappaCommand = new Command(async () => await ExecuteAddAttachMappaCommand());
        }

        /// <summary>
        /// Loading path for a single answer detail: it takes the detail from the navigation
        /// parameter when present, otherwise reads it from the database by PkidRispostaDettaglio.
        /// </summary>
        public void GetAllegatiDettaglio()
        {
            if (ParameterModel != null)
            {
                Dettaglio = ParameterModel.Dettaglio[0];
            }
            else
            {
                Dettaglio = App.Database.GetAuditRispostaDettaglio(PkidRispostaDettaglio);
            }

            var lista = App.Database.GetListAllegatiRisposta(Dettaglio.IdAudit, Dettaglio.IdRispostaGuid, Dettaglio.IdRispostaDettaglioGuid);

            foreach (AuditAllegatiRisposta item in lista)
            {
                // Photos and drawings that are already on the device use the file itself as their
                // thumbnail; any other type, or one not yet downloaded, gets the icon returned by
                // GetImmagine.
                if (!item.TipoAllegato.Equals("Photo") && !item.TipoAllegato.Equals("Drawing"))
                {
                    item.Immagine = FunctionsHelper.SetImageString(item.GetImmagine());
                }
                else
                {
                    if (item.Scaricato)
                    {
                        item.Immagine = item.PathAllegato;
                    }
                    else
                    {
                        item.Immagine = FunctionsHelper.SetImageString(item.GetImmagine());
                    }
                }
            }

            var evidenze = App.Database.GetListAuditEvidenze(Dettaglio.IdAudit, Dettaglio.IdRispostaGuid, Dettaglio.IdRispostaDettaglioGuid);
            foreach (var item in evidenze)
            {
                // Evidences are wrapped as attachment rows so they share one list, and open and
                // delete tell them apart by TipoAllegato "Evidenza".
                lista.Add(new AuditAllegatiRisposta(item));
            }

            if (Dettaglio.IsMappata == true)
            {
                // The mapping entry is placed first and marked with PKID -1, the value the open
                // and delete commands check to treat it as the detail's mapping and not a stored
                // attachment.
                lista.Insert(0, new AuditAllegatiRisposta()
                {
                    PKID = -1,
                    NomeAllegato = AppResources.StringEditMappatura,
                    TipoAllegato = "Mappa",
                    IdRispostaDettaglioGuid = Dettaglio.IdRispostaDettaglioGuid,
                    Immagine = FunctionsHelper.SetImageString("icon_azioni_mappatura_dark.png")
                });
            }

            GetAuditAndCategoria(Dettaglio.IdAudit, Dettaglio.IdRispostaGuid, ParameterModel?.Titolo, lista);
        }

        /// <summary>
        /// Loading path for a whole question: attachments and evidences for every detail of the
        /// answer, with no mapping entry.
        /// </summary>
        public void GetAllegati()
        {
            var lista = App.Database.GetListAllegatiRisposta(Domanda.IdAudit, Domanda.IdRispostaGuid);

            foreach (var item in lista)
            {
                GetImmagineAllegato(item);
            }

            var evidenze = App.Database.GetListAuditEvidenze(Domanda.IdAudit, Domanda.IdRispostaGuid);
            foreach (var item in evidenze)
            {
                lista.Add(new AuditAllegatiRisposta(item));
            }

            GetAuditAndCategoria(Domanda.IdAudit, Domanda.IdRispostaGuid, Domanda.Testo, lista);
        }

        /// <summary>
        /// Common last step of both loading paths; it publishes the merged list and works out
        /// IsEnabled from the audit and category.
        /// </summary>
        private void GetAuditAndCategoria(int idAudit, Guid idRisposta, string testo, List<AuditAllegatiRisposta> lista)
        {
            Testo = testo;
            ListaAllegati = new ObservableCollection<AuditAllegatiRisposta>(lista);

            Audit = App.Database.GetAudit(idAudit);
            Audit.BloccoApp1 = Audit.BloccoApp1.ReplaceNewlines(" - ");
            // BloccoApp4 is rebuilt from blocks 2 and 3 on each load, so "A" and "B" give "A - B",
            // and any line breaks are then replaced with " - ".
            Audit.BloccoApp4 = Audit.BloccoApp2 + " - " + Audit.BloccoApp3;
            Audit.BloccoApp4 = Audit.BloccoApp4.ReplaceNewlines(" - ");
            // On the detail path (no Domanda) the caller hands the checklist in its parameter;
            // without one, the checklist is that of the detail's answer.
            Checklist = ParameterModel?.Checklist ?? App.Database.GetAuditChecklist(idAudit, Domanda?.IdChecklist ?? App.Database.GetAuditDomandaByIdRisposta(idAudit, idRisposta).IdChecklist);
            Categoria = App.Database.GetAuditCategoriaByRispostaGuid(idAudit, idRisposta);
            // Editing is allowed only while the audit state is below 4 and the category exists and
            // is not read-only: state 3 with Readonly false gives true, while state 4 or a missing
            // category gives false. On the detail path the caller's DoAction flag must also be
            // true.
            IsEnabled = (Audit.IdStato < (int)StatoAudit.Completato && Categoria?.Readonly == false);
            if (ParameterModel != null)
            {
                IsEnabled = IsEnabled && ParameterModel.DoAction;
            }
        }

        /// <summary>
        /// Passes the caller's origin and details on when it has them, otherwise marks the origin
        /// as the question, then closes the topmost popup before asking the page layer to show
        /// AddEvidenzaPage.
        /// </summary>
        private async Task GoToEvidenza(AuditManager.Models.Tables.AuditEvidenze evidenza)
        {
            var parameterModel = new NavigationParameterModel()
            {
                Audit = this.Audit,
                Checklist = this.Checklist,
                Categoria = this.Categoria,
                Domanda = this.Domanda,
                Evidenza = evidenza
            };

            if (ParameterModel != null)
            {
                parameterModel.NavigationFrom = this.ParameterModel.NavigationFrom;
                parameterModel.Dettaglio = this.ParameterModel.Dettaglio;
            }
            else
            {
                parameterModel.NavigationFrom = NavigationFrom.Domanda;
                parameterModel.Dettaglio = null;
            }
            parameterModel.TargetType = typeof(AddEvidenzaPage);

            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }

            MessagingCenter.Send<object, NavigationParameterModel>(
                   this, NavigationMessage.AttachEvidenza.ToString(), parameterModel);
        }

        /// <summary>
        /// Finds the tapped row by its attachment Guid and routes it to the mapping page, the
        /// evidence page or the file handling, depending on what the row is.
        /// </summary>
        private async Task ExecuteOpenAttachCommand(Guid id)
        {
            await FunctionsHelper.Log("ExecuteOpenAttachCommand", id.ToString(), true);
            var allegato = ListaAllegati.Where(w => w.IdAllegatoGuid == id).FirstOrDefault();
            if (allegato != null)
            {
                if (allegato.PKID == -1)
                {
                    AddAttachMappaCommand.Execute(null);
                }
                else
                {
                    if (allegato.TipoAllegato == "Evidenza")
                    {
                        var evidenza = App.Database.GetAuditEvidenzeFromIdEvidenza(allegato.IdAudit, allegato.IdAllegatoGuid);
                        if (evidenza != null)
                        {
                            await GoToEvidenza(evidenza);
                        }
                    }
                    else if (!string.IsNullOrEmpty(allegato.PathAllegato))
                    {
                        // A file that is not on the device cannot be fetched without a connection,
                        // so the tap is ignored.
                        if (!allegato.Scaricato && !Settings.IsDeviceConnected)
                        {
                            return;
                        }

                        if (!allegato.Scaricato)
                        {
                            // Stores the downloaded path and refreshes the thumbnail; the file
                            // itself opens only on a later tap, once Scaricato is set.
                            allegato.PathAllegato = await FunctionsHelper.DownloadFile(allegato);
                            this.GetImmagineAllegato(allegato);
                        }
                        else
                        {
                            DependencyService.Get<IDocumentViewer>().ShowDocumentFile(allegato.PathAllegato);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every delete asks for confirmation, then updates the database, passes the change to
        /// duplicated records through DuplicazioneHelper, sets the audit state to 3, updates the
        /// answer's signatures and reloads the list through the path that first built it.
        /// </summary>
        private async Task ExecuteDeleteAttachCommand(Guid id)
        {
            await FunctionsHelper.Log("ExecuteDeleteAttachCommand", id.ToString(), true);
            var auditAllegatiRisposta = ListaAllegati.Where(w => w.IdAllegatoGuid == id).FirstOrDefault();
            if (auditAllegatiRisposta != null)
            {
                if (auditAllegatiRisposta.PKID == -1)
                {
                    // Removing the mapping needs the loaded detail, which only
                    // GetAllegatiDettaglio sets; otherwise nothing happens.
                    if (Dettaglio != null)
                    {
                        var conferma = await App.ShowConfirmAlert(ConfermaCancellazione);
                        if (conferma)
                        {
                            // Clearing the mapping resets the flag, the map name and both
                            // coordinates together, so the detail no longer counts as mapped and
                            // the next reload leaves out the mapping entry.
                            Dettaglio.IsMappata = false;
                            Dettaglio.NomeMappa = string.Empty;
                            Dettaglio.CoordinataX = null;
                            Dettaglio.CoordinataY = null;
                            App.Database.UpdateAuditRispostaDettaglio(Dettaglio);

                            await DuplicazioneHelper.CercaDettagliDaDuplicare(Dettaglio.IdAudit, Dettaglio.IdRispostaDettaglioGuid, Dettaglio.IdRispostaGuid, "MOD_DETT");
                            await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                            await App.Database.UpdateSignaturesAsync(Dettaglio.IdRispostaGuid,false);
                            if (Domanda != null)
                            {
                                GetAllegati();
                            }
                            else
                            {
                                GetAllegatiDettaglio();
                            }
                        }
                    }
                }
                else
                {
                    var conferma = await App.ShowConfirmAlert(ConfermaCancellazione);

                    if (conferma)
                    {
                        // Evidences are removed from their table, while other attachments are kept
                        // but marked inactive with a deletion time.
                        if (auditAllegatiRisposta.TipoAllegato == "Evidenza")
                        {
                            var evidenze = App.Database.GetAuditEvidenzeFromIdEvidenza(auditAllegatiRisposta.IdAudit, auditAllegatiRisposta.IdAllegatoGuid);
                            App.Database.DeleteAuditEvidenza(evidenze);
                            await DuplicazioneHelper.CercaEvidenzeDaDuplicare(evidenze.IdAudit, evidenze.IdEvidenza,
                                evidenze.IdRispostaGuid, "DEL");
                        }
                        else
                        {
                            auditAllegatiRisposta.Attivo = false;
                            auditAllegatiRisposta.DataCancellazione = DateTime.Now;
                            App.Database.UpdateAuditAllegatoRisposta(auditAllegatiRisposta, false);

                            await DuplicazioneHelper.CercaAllegatiDaDuplicare(auditAllegatiRisposta.IdAudit,
                                auditAllegatiRisposta.IdAllegatoGuid,
                                auditAllegatiRisposta.IdRispostaGuid, "CANC_ALL");
                        }

                        await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                        await App.Database.UpdateSignaturesAsync(auditAllegatiRisposta.IdRispostaGuid,false);
                        if (Domanda != null)
                        {
                            GetAllegati();
                        }
                        else
                        {
                            GetAllegatiDettaglio();
                        }

                        // When the last entry is gone the popup closes and a refresh message goes
                        // out, so the screen behind it can update its list.
                        if (ListaAllegati.Count == 0)
                        {
                            await PopupNavigation.Instance.PopAsync();

                            MessagingCenter.Send<ListaAllegatiViewModel>(this, Messages.RefreshListMessage.ToString());
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Relies on ParameterModel, which only the NavigationParameterModel constructor sets. It
        /// announces that an operation started, closes any open popup and asks the page layer to
        /// open AddMappaturaPage with the same audit, checklist, category, question, details and
        /// origin.
        /// </summary>
        private async Task ExecuteAddAttachMappaCommand()
        {
            MessagingCenter.Send(this, AuditManager.Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachMappaCommand", string.Empty, true);
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }
            var parameterModel = new NavigationParameterModel()
            {
                Audit = this.ParameterModel.Audit,
                Checklist = this.ParameterModel.Checklist,
                Categoria = this.ParameterModel.Categoria,
                Domanda = this.ParameterModel.Domanda,
                Dettaglio = this.ParameterModel.Dettaglio,
                NavigationFrom = this.ParameterModel.NavigationFrom
            };
            parameterModel.TargetType = typeof(AddMappaturaPage);

            MessagingCenter.Send<object, NavigationParameterModel>(
                   this, NavigationMessage.AttachMappa.ToString(), parameterModel);
        }

    }
}
