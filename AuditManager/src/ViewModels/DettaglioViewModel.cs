/*
 * Backs the screen that creates, edits and deletes the detail records of one audit question and
 * attaches files, photos, drawings, audio, video, maps and evidence to them. The constructor takes
 * everything from a NavigationParameterModel, so Dettaglio, DettaglioAperto and DettagliInseriti
 * are the shared state: Dettaglio holds the existing details, DettaglioAperto the one on screen,
 * and DettagliInseriti the rows last written. InsertAction and UpdateAction write to App.Database,
 * pass the change to DuplicazioneHelper and then call UpdateDomanda. GoToPage and the filesystem
 * command always save the detail first and go on only when that save wrote rows, so attachments
 * always follow a stored detail. All talk with the view goes through MessagingCenter messages such
 * as OperationStarted, OperationFinished, DisplayAlertMessage and GoBack.
 */
using AuditManager.Data;
using AuditManager.Enums;
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using AuditManager.Shared.Types;
using AuditManager.Views;
using FFImageLoading.Forms;
using Plugin.AudioRecorder;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.ImageEdit.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Syncfusion.SfComboBox.XForms;
using Syncfusion.SfImageEditor.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace AuditManager.ViewModels
{
    /// <summary>
    /// Whether the screen inserts or updates depends on Dettaglio: a non-empty Dettaglio means edit
    /// mode, while null or empty means a new detail. Each save method and attachment command checks
    /// this.
    /// </summary>
    public class DettaglioViewModel : DettaglioCommonViewModel
    {

        /// <summary>
        /// Sets no state and creates no commands here, so bindings to this instance get nothing
        /// until the properties are set another way.
        /// </summary>
        public DettaglioViewModel() { }

        /// <summary>
        /// Audit, Categoria and Domanda must be non-null, because Audit.IdAudit is read and both
        /// are cast and dereferenced to build the title.
        /// </summary>
        public DettaglioViewModel(NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;

            Audit = parametro.Audit;
            Checklist = parametro.Checklist;
            Categoria = parametro.Categoria;
            Domanda = parametro.Domanda;
            Dettaglio = parametro.Dettaglio;

            // Both casts throw if the parameter objects are not Categorie and Domande. For
            // example, DescCategoria "A" and Testo "B" give the title "A - B".
            PageTitle = ((Categorie)Categoria).DescCategoria + " - " + ((Domande)Domanda).Testo;

            // Edit mode opens the first existing detail, keeps a CloneJson snapshot of it in
            // OldDettaglioAperto, and copies its back-end and origin keys.
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                DettaglioAperto = Dettaglio?.FirstOrDefault();
                OldDettaglioAperto = DettaglioAperto.CloneJson();

                PKIDBackEnd = DettaglioAperto.PKIDBackEnd;
                PKIDOrigine = DettaglioAperto.PKIDOrigine;
                IsVisibleStato = true;
                ListaAllegatiVisibile = true;
            }
            else
            {
                // New mode starts from an empty AuditRisposteDettaglio. It hides the attachment
                // list, since there is no stored row yet to attach to.
                DettaglioAperto = new AuditRisposteDettaglio();
                ListaAllegatiVisibile = false;
                IsVisibleTestoNc1 = true;
                IsVisibleTestoTradotto = false;
            }

            // UpdateAction and InsertAction read TipoAudit.NrCampiTestoNc and TipoInCaricoA, so
            // the audit is expected to have at least one type record here.
            TipoAudit = App.Database.GetAuditTipiAudit(Audit.IdAudit).FirstOrDefault();

            // This one model is the missing-fields alert that both save actions send when
            // validation fails.
            AlertModel = new AlertModel
            {
                Title = AppResources.StringMissingFieldsFormTitle,
                OkButton = AppResources.LabelOK
            };

            // Both collections start empty here. ExecuteDataPrevistaRisoluzioneCommand reads the
            // count of AllegatiDisponibili, and the attachment commands search ListaAllegati.
            ListaAllegati = new ObservableCollection<AuditAllegatiRisposta>();
            AllegatiDisponibili = new ObservableCollection<BottoneDomanda>();

            // The string argument reaches InsertAction or UpdateAction unchanged. "S" ends the
            // page after a save, and any other value, such as "F" from GoToPage, keeps it open.
            SaveDetailCommand = new Command<string>(async (s) => await ExecuteSaveDetailCommand(s));
            UpdateDetailCommand = new Command<string>(async (s) => await ExecuteUpdateDetailCommand(s));
            CancellaDettaglioCommand = new Command(async () => await ExecuteCancellaDettaglioCommand());
            ResetDetailCommand = new Command(() => ExecuteResetDetailCommand());
            OpenPickerCommand = new Command(() => ExecuteOpenPickerCommand());
            // The picker hands over its three selected parts, which later pass to
            // CustomDatePicker.ToDate as day, month and year in that order.
            DataPrevistaRisoluzioneCommand = new Command<ObservableCollection<object>>((obj) => ExecuteDataPrevistaRisoluzioneCommand(obj));

            // Each attachment command wraps an async method. Most of them go through GoToPage and
            // so save the detail before leaving the page.
            AddAttachFsCommand = new Command(async () => await ExecuteAddAttachFsCommand());
            AddAttachPhotoCommand = new Command(async () => await ExecuteAddAttachPhotoCommand());
            AddAttachPhotoNoEditCommand = new Command(async () => await ExecuteAddAttachPhotoNoEditCommand());
            AddGalleryCommand = new Command(async () => await ExecuteAddGalleryCommand());
            AddAttachDrawingCommand = new Command(async () => await ExecuteAddAttachDrawingCommand());
            AddAttachVideoCommand = new Command(async () => await ExecuteAddAttachVideoCommand());
            AddAttachAudioCommand = new Command(async () => await ExecuteAddAttachAudioCommand());
            AddAttachEvidenzaCommand = new Command(async () => await ExecuteAddAttachEvidenzaCommand());
            AddAttachTabellaCommand = new Command(async () => await ExecuteAddAttachTabellaCommand());
            AddAttachDocumentiCommand = new Command(async () => await ExecuteAddAttachDocumentiCommand());
            AddAttachMappaCommand = new Command(async () => await ExecuteAddAttachMappaCommand());
            AddAttachBarcodeCommand = new Command(async () => await ExecuteAddAttachBarcodeCommand());

            SyncCommand = new Command(async () => await ExecuteSyncCommand());

            // Open and delete receive the IdAllegatoGuid of an entry in ListaAllegati.
            OpenAttachCommand = new Command<Guid>(async (Guid id) => await ExecuteOpenAttachCommand(id));
            AttachCommand = new Command(async () => await ExecuteAttachCommand());
            DeleteAttachCommand = new Command<Guid>(async (Guid id) => await ExecuteDeleteAttachCommand(id));
            StampaQRCodeCommand = new Command(async () => await ExecuteStampaQRCodeCommand());

            // The audit's subjects are loaded once, when the view model is built.
            SoggettoAudit = App.Database.GetAuditSoggettiByAudit(Audit.IdAudit);
        }

        /// <summary>
        /// Update Action
        /// </summary>
        public async Task<bool> UpdateAction(string s)
        {
            // The current IsTextEnabled value is kept so it can be put back on every path of this
            // method.
            IsEnabled = false;
            var enabled = IsTextEnabled;
            IsTextEnabled = false;

            int insertRows = 0;

            // On failed validation insertRows stays 0, so the failure branch below also sends
            // OperationFinished after the alert.
            if (!CheckFormUpdate())
            {
                MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), AlertModel);
                IsEnabled = true;
                IsTextEnabled = enabled;
            }
            else
            {
                // This is the same object as DettaglioAperto, so the field changes below show on
                // the open detail even if the database writes no row.
                var dettaglioModificato = this.DettaglioAperto;

                dettaglioModificato.IdRisposteDettaglioAttributo1 = this.SelectedAttributo1?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdRisposteDettaglioAttributo2 = this.SelectedAttributo2?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdRisposteDettaglioAttributo3 = this.SelectedAttributo3?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdRisposteDettaglioAttributo4 = this.SelectedAttributo4?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdRisposteDettaglioAttributo5 = this.SelectedAttributo5?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdStatoNC = this.Stato.IdStatoNC;
                dettaglioModificato.IdUtenteModifica = Settings.UserId;
                dettaglioModificato.Nota = this.Nota;
                // With one text field only TestoNc1 is stored. Otherwise four parts are joined,
                // each ending with "|": "a", "b", "", "d" gives "a|b||d|", and a null part adds
                // nothing.
                dettaglioModificato.Testo = TipoAudit.NrCampiTestoNc == 1 ? this.TestoNc1 : this.TestoNc1 + "|" + this.TestoNc2 + "|" + this.TestoNc3 + "|" + this.TestoNc4 + "|";

                if (!string.IsNullOrEmpty(this.DataPrevistaRisoluzioneAsString))
                {
                    // The date is rebuilt from the three picker parts. This branch runs only when a
                    // date label has been set.
                    dettaglioModificato.DataPrevistaRisoluzione = Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]);
                }

                // The returned row count decides success for the rest of the method.
                insertRows = App.Database.UpdateAuditRispostaDettaglio(dettaglioModificato);


                // The "MOD_DETT" duplication search runs whatever the row count was.
                await DuplicazioneHelper.CercaDettagliDaDuplicare(dettaglioModificato.IdAudit, dettaglioModificato.IdRispostaDettaglioGuid, dettaglioModificato.IdRispostaGuid, "MOD_DETT");

                // Later attachment saving targets DettagliInseriti, so it is set to the edited
                // row.
                DettagliInseriti = new AuditRisposteDettaglio[] { dettaglioModificato };
                IsTextEnabled = enabled;
            }

            // s must be non-null here, since s.Equals is called on it.
            if (insertRows > 0)
            {
                await UpdateDomanda();

                if (s.Equals("S"))
                {
                    // A null Dettaglio asks whether to add another detail. Otherwise the page goes
                    // back.
                    if (Dettaglio == null)
                    {
                        var conferma = new ConfirmModel
                        {
                            Title = AppResources.StringNuovoDettaglioOK,
                            Description = AppResources.StringNuovaNC,
                            OkButton = AppResources.LabelSi,
                            KoButton = AppResources.LabelNO
                        };

                        MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), conferma);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Messages.GoBack.ToString(), true);
                    }
                }

                IsEnabled = true;
            }
            else
            {
                // On failure the busy indicator is released and IsEnabled restored.
                IsEnabled = true;
                MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
            }

            // GoToPage and ExecuteAddAttachFsCommand continue only when this is true.
            return insertRows > 0;
        }

        /// <summary>
        /// Insert Action
        /// </summary>
        public async Task<bool> InsertAction(string s)
        {
            // Unlike UpdateAction, the text state is not saved: every path ends with IsTextEnabled
            // set to true.
            IsEnabled = false;
            IsTextEnabled = false;

            // insertRows adds up the rows from every insert, and i counts the details actually
            // stored in DettagliInseriti.
            int insertRows = 0;
            int i = 0;

            if (!CheckFormInsert())
            {
                MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), AlertModel);
                IsEnabled = true;
                IsTextEnabled = true;
            }
            else
            {
                // A template for the rows to insert. Macro attributes come from the open detail,
                // chosen attributes and status from the form, and NcMultipla gets one new Guid per
                // call.
                var nuovoDettaglio = new AuditRisposteDettaglio
                {
                    IdAudit = Audit.IdAudit,
                    IdRispostaGuid = Domanda.IdRispostaGuid,
                    IdRisposteDettaglioMacroAttributo1 = DettaglioAperto.IdRisposteDettaglioMacroAttributo1,
                    IdRisposteDettaglioMacroAttributo2 = DettaglioAperto.IdRisposteDettaglioMacroAttributo2,
                    IdRisposteDettaglioMacroAttributo3 = DettaglioAperto.IdRisposteDettaglioMacroAttributo3,
                    IdRisposteDettaglioMacroAttributo4 = DettaglioAperto.IdRisposteDettaglioMacroAttributo4,
                    IdRisposteDettaglioMacroAttributo5 = DettaglioAperto.IdRisposteDettaglioMacroAttributo5,

                    IdRisposteDettaglioAttributo1 = this.SelectedAttributo1?.IdRisposteDettaglioAttributo,
                    IdRisposteDettaglioAttributo2 = this.SelectedAttributo2?.IdRisposteDettaglioAttributo,
                    IdRisposteDettaglioAttributo3 = this.SelectedAttributo3?.IdRisposteDettaglioAttributo,
                    IdRisposteDettaglioAttributo4 = this.SelectedAttributo4?.IdRisposteDettaglioAttributo,
                    IdRisposteDettaglioAttributo5 = this.SelectedAttributo5?.IdRisposteDettaglioAttributo,
                    IdStatoNC = this.Stato.IdStatoNC,
                    IdUtenteModifica = Settings.UserId,
                    Nota = this.Nota,
                    Testo = TipoAudit.NrCampiTestoNc == 1 ? this.TestoNc1 : this.TestoNc1 + "|" + this.TestoNc2 + "|" + this.TestoNc3 + "|" + this.TestoNc4 + "|",
                    NcMultipla = Guid.NewGuid(),
                    IdAllegatoPerAzione = null,
                    IdAllegatoCommento = null,
                };

                // The resolution date is set only when the picker has produced a label, the same
                // rule as in UpdateAction.
                if (!string.IsNullOrEmpty(this.DataPrevistaRisoluzioneAsString))
                {
                    nuovoDettaglio.DataPrevistaRisoluzione = Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]);
                }

                // There are three cases. With attribute 4 visible and TipoInCaricoA not "M", one
                // row is inserted, and a null TipoInCaricoA also lands here because null != true.
                // With "M", one row is inserted per selected attribute 4. With attribute 4 hidden,
                // one row is inserted.
                if (this.IsVisibleAttributo4)
                {
                    if (TipoAudit.TipoInCaricoA?.Equals("M") != true)
                    {
                        this.DettagliInseriti = new AuditRisposteDettaglio[1];

                        var dettToInsert = new AuditRisposteDettaglio(nuovoDettaglio);
                        insertRows += await App.Database.InsertAuditRispostaDettaglio(dettToInsert);

                        await DuplicazioneHelper.CercaDettagliDaDuplicare(dettToInsert.IdAudit, dettToInsert.IdRispostaDettaglioGuid, dettToInsert.IdRispostaGuid, "INS_DETT");

                        // The slot stays null when the insert wrote nothing, but insertRows is
                        // then 0, so the failure branch handles it.
                        if (insertRows > 0)
                        {
                            this.DettagliInseriti[0] = dettToInsert;
                        }
                    }
                    else
                    {
                        // The array is sized to the selection. For example, three selected values
                        // where two inserts succeed give i = 2 and a two-item result after the
                        // Take below.
                        this.DettagliInseriti = new AuditRisposteDettaglio[SelectedListAttributo4.Count];

                        foreach (var item in SelectedListAttributo4)
                        {
                            var dettToInsert = new AuditRisposteDettaglio(nuovoDettaglio);
                            // Each copy differs from the template only in its attribute 4 value,
                            // taken from the selected item.
                            dettToInsert.IdRisposteDettaglioAttributo4 = (int?)(item as RisposteDettaglioAttributo).IdRisposteDettaglioAttributo;

                            var righe = await App.Database.InsertAuditRispostaDettaglio(dettToInsert);
                            insertRows += righe;

                            // The duplication search runs for every item, even one whose insert
                            // wrote no row.
                            await DuplicazioneHelper.CercaDettagliDaDuplicare(dettToInsert.IdAudit, dettToInsert.IdRispostaDettaglioGuid, dettToInsert.IdRispostaGuid, "INS_DETT");

                            // Only rows whose own insert succeeded are stored, packed from the
                            // start of the array.
                            if (righe > 0)
                            {
                                this.DettagliInseriti[i] = dettToInsert;
                                i++;
                            }
                        }

                        // Drops the unused trailing slots, so DettagliInseriti holds no nulls.
                        this.DettagliInseriti = this.DettagliInseriti.Take(i).ToArray();
                    }
                }
                else
                {
                    this.DettagliInseriti = new AuditRisposteDettaglio[1];

                    var dettToInsert = new AuditRisposteDettaglio(nuovoDettaglio);
                    insertRows += await App.Database.InsertAuditRispostaDettaglio(dettToInsert);

                    await DuplicazioneHelper.CercaDettagliDaDuplicare(dettToInsert.IdAudit, dettToInsert.IdRispostaDettaglioGuid, dettToInsert.IdRispostaGuid, "INS_DETT");

                    if (insertRows > 0)
                    {
                        this.DettagliInseriti[0] = dettToInsert;
                    }
                }
            }

            // One successful row is enough to count the whole insert as a success.
            if (insertRows > 0)
            {
                await UpdateDomanda();

                if (s.Equals("S"))
                {
                    if (Dettaglio == null)
                    {
                        var conferma = new ConfirmModel
                        {
                            Title = AppResources.StringNuovoDettaglioOK,
                            Description = AppResources.StringNuovaNC,
                            OkButton = AppResources.LabelSi,
                            KoButton = AppResources.LabelNO
                        };

                        MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), conferma);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Messages.GoBack.ToString(), true);
                    }
                }
                else
                {
                    // When the page stays open, it moves to edit mode on the new rows, so a later
                    // save or GoToPage calls UpdateAction instead of inserting again.
                    Dettaglio = DettagliInseriti;
                    DettaglioAperto = DettagliInseriti.FirstOrDefault();
                }

                IsEnabled = true;
            }
            else
            {
                IsEnabled = true;
                MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
            }

            // Text entry is switched back on after success, failure and failed validation alike.
            IsTextEnabled = true;

            return insertRows > 0;
        }

        /// <summary>
        /// Go to page
        /// </summary>
        public async Task GoToPage(Type pagina, string parametroAzione, bool disegno = false, bool photo = false, bool gallery = false, bool hideEdit = false, AuditEvidenze evidenza = null)
        {
            // The detail is always saved before leaving for an attachment page, so the target page
            // gets rows that already exist in the database.
            bool needRefresh;

            // "F" stops the save actions from sending GoBack or the new-detail question, which
            // would clash with the navigation below.
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                needRefresh = await UpdateAction("F");
            }
            else
            {
                needRefresh = await InsertAction("F");
            }

            if (needRefresh)
            {
                // The parameter comes from GeneraParametro. After a successful save it carries the
                // rows just written through DettagliInseriti.
                var parametro = GeneraParametro();
                parametro.TargetType = pagina;
                parametro.Titolo = GeneraTestoCompleto();

                // The drawing, photo, gallery and edit-hiding flags are set only for AddPhotoPage.
                // Other pages get the parameter without them.
                if (pagina == typeof(AddPhotoPage))
                {
                    parametro.Drawing = disegno;
                }

                if (pagina == typeof(AddPhotoPage))
                {
                    parametro.Photo = photo;
                }

                if (pagina == typeof(AddPhotoPage))
                {
                    parametro.Gallery = gallery;
                }

                if (pagina == typeof(AddPhotoPage))
                {
                    parametro.HideEdit = hideEdit;
                }

                // Set only when an existing evidence record is opened from
                // ExecuteOpenAttachCommand.
                if (evidenza != null)
                {
                    parametro.Evidenza = evidenza;
                }

                // The message name is the navigation message name passed by the caller, for
                // example nameof(NavigationMessage.AttachPhoto).
                MessagingCenter.Send<object, NavigationParameterModel>(this, parametroAzione, parametro);
            }
            else
            {
                // A failed save ends the busy state here instead of navigating.
                MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
            }            
        }

        /// <summary>
        /// The busy indicator starts before the save. The log entry records the argument passed to
        /// InsertAction.
        /// </summary>
        private async Task ExecuteSaveDetailCommand(string s)
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteSaveDetailCommand), s);
            await InsertAction(s);
        }

        private async Task ExecuteUpdateDetailCommand(string s)
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteUpdateDetailCommand), s);
            await UpdateAction(s);
        }

        /// <summary>
        /// The delete is soft: the detail stays in the database with Attivo false, a deletion time
        /// and the user who deleted it.
        /// </summary>
        private async Task ExecuteCancellaDettaglioCommand()
        {
            await FunctionsHelper.Log(nameof(ExecuteCancellaDettaglioCommand));
            if (await App.ShowConfirmAlert(ConfermaCancellazione))
            {
                DettaglioAperto.Attivo = false;
                DettaglioAperto.DataCancellazione = DateTime.Now;
                DettaglioAperto.IdUtenteModifica = Settings.UserId;

                App.Database.UpdateAuditRispostaDettaglio(DettaglioAperto);

                // The deletion passes on as "DEL_DETT" after the row update.
                await DuplicazioneHelper.CercaDettagliDaDuplicare(DettaglioAperto.IdAudit, DettaglioAperto.IdRispostaDettaglioGuid, DettaglioAperto.IdRispostaGuid, "DEL_DETT");

                // When no question came with the parameter, it is loaded through the deleted
                // detail's IdRispostaGuid.
                var domandaParametro = Domanda ?? App.Database.GetAuditDomandaByIdRisposta(Audit.IdAudit, DettaglioAperto.IdRispostaGuid);

                var ncs = await App.Database.ContaNcAsync(Audit.IdAudit, domandaParametro.IdRispostaGuid);
                // Once the question's count of remaining details is 0, a Checkbox,
                // CheckObbligatorio, Checklist, Richiesta or FollowUp question answered "0" is
                // switched to "1". Example: deleting the last detail of a Checkbox question
                // answered "0" stores "1" and refreshes its signatures.
                if (ncs == 0 && new int[] { (int)eTipoDomanda.Checkbox, (int)eTipoDomanda.CheckObbligatorio, (int)eTipoDomanda.Checklist, (int)eTipoDomanda.Richiesta, (int)eTipoDomanda.FollowUp }.Contains(domandaParametro.IdTipoDomanda) && !string.IsNullOrEmpty(domandaParametro.Risposta) && domandaParametro.Risposta.Equals("0"))
                {
                    domandaParametro.Risposta = "1";
                    await App.Database.UpdateAuditDomandeRisposteAsync(domandaParametro, true);
                    await App.Database.UpdateSignaturesAsync(domandaParametro.IdRispostaGuid);
                    // Not awaited. A null IdDomanda is passed as 0 by GetValueOrDefault.
                    DuplicazioneHelper.CercaRisposteDaDuplicare(domandaParametro.IdAudit, domandaParametro.IdDomanda.GetValueOrDefault());
                }

                // The open detail is cleared before leaving, so nothing on this instance still
                // points at the deleted row.
                DettaglioAperto = null;
                MessagingCenter.Send(this, Messages.GoBack.ToString(), true);
            }
        }

        private void ExecuteResetDetailCommand()
        {
            SvuotaForm();
        }

        /// <summary>
        /// Only raises the message. Opening the picker is up to whoever subscribes.
        /// </summary>
        private void ExecuteOpenPickerCommand()
        {
            MessagingCenter.Send(this, Messages.OpenPicker.ToString());
        }

        private void ExecuteDataPrevistaRisoluzioneCommand(ObservableCollection<object> obj)
        {
            // The picked date is the one saved.
            DataPrevistaRisoluzioneAsDate = obj;
            // The formatted date replaces the Constants.DateTimeFormat token inside the localized
            // label. For example, with token "dd/MM/yyyy", picker parts "05", "Mar", "2024" give the
            // label with that token replaced by "05/03/2024".
            this.DataPrevistaRisoluzioneAsString = AppResources.StringEntroData.Replace(Constants.DateTimeFormat, Controls.CustomDatePicker.ToDate(obj[0], obj[1], obj[2]).ToString(Constants.DateTimeFormat));

            // In either mode the attachment list shows only when the form passes the check for
            // that mode and at least one attachment button is available.
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                ListaAllegatiVisibile = CheckFormUpdate() && AllegatiDisponibili.Count() > 0;
                return;
            }

            ListaAllegatiVisibile = CheckFormInsert() && AllegatiDisponibili.Count() > 0;
        }

        private async Task ExecuteSyncCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteSyncCommand));

            // SyncDB(false) runs inside ToggleSync. The text, combo box and resolution fields are
            // then rebuilt so they show the synchronized data.
            await ToggleSync(() => this.SyncDB(false));

            InitText();
            InitCombobox();
            InitRisoluzione();

            MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
        }

        private async Task ExecuteStampaQRCodeCommand()
        {
            // Needs a non-empty Dettaglio. The popup gets the first detail's
            // IdRispostaDettaglioGuid as a string.
            var popupPage = new Views.Questionario.Popup.PopupSelectPrinterPage(Dettaglio.FirstOrDefault().IdRispostaDettaglioGuid.ToString());
            await PopupNavigation.Instance.PushAsync(popupPage);
        }

        /// <summary>
        /// Same save-first rule as GoToPage, but the file is picked and saved here, linked to
        /// DettagliInseriti, without opening another page.
        /// </summary>
        private async Task ExecuteAddAttachFsCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachFsCommand));

            bool needRefresh;

            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                needRefresh = await UpdateAction("F");
            }
            else
            {
                needRefresh = await InsertAction("F");
            }

            if (needRefresh)
            {

                var insertedRows = await AttachHelper.SaveFileFromFilesystem(Audit.IdAudit, Domanda.IdRispostaGuid, DettagliInseriti);
                // Marks the audit willBeCompleted and refreshes the question's signatures only
                // when the file save wrote rows.
                if (insertedRows > 0)
                {
                    await FunctionsHelper.UpdateStatoAudit(Audit, (int)eStatoAudit.willBeCompleted);
                    await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid);
                }

                // Both messages carry the save result. The GoBack and OperationFinished here are
                // sent only after a successful detail save.
                MessagingCenter.Send(this, Messages.OperationFinished.ToString(), insertedRows > 0);
                MessagingCenter.Send(this, Messages.GoBack.ToString(), insertedRows > 0);
            }
        }

        private async Task ExecuteAddAttachBarcodeCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachBarcodeCommand));


            MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
        }

        /// <summary>
        /// The map page follows the save-first path of GoToPage.
        /// </summary>
        private async Task ExecuteAddAttachMappaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachMappaCommand));

            await GoToPage(typeof(AddMappaturaPage), nameof(NavigationMessage.AttachMappa));
        }

        private async Task ExecuteAddAttachDocumentiCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachDocumentiCommand));


            MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
        }

        private async Task ExecuteAddAttachTabellaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachTabellaCommand));


            MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
        }

        /// <summary>
        /// The evidence page is opened with no existing evidence, so a new one is created there.
        /// </summary>
        private async Task ExecuteAddAttachEvidenzaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachEvidenzaCommand));

            await GoToPage(typeof(AddEvidenzaPage), nameof(NavigationMessage.AttachEvidenza));
        }

        private async Task ExecuteAddAttachAudioCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachAudioCommand));

            await GoToPage(typeof(AddAudioPage), nameof(NavigationMessage.AttachAudio));
        }

        private async Task ExecuteAddAttachVideoCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachVideoCommand));

            await GoToPage(typeof(AddVideoPage), nameof(NavigationMessage.AttachVideo));
        }

        /// <summary>
        /// The third argument true sets Drawing on the AddPhotoPage parameter.
        /// </summary>
        private async Task ExecuteAddAttachDrawingCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachDrawingCommand));

            await GoToPage(typeof(AddPhotoPage), nameof(NavigationMessage.AttachPhoto), true);
        }

        /// <summary>
        /// Photo is true and the other flags false.
        /// </summary>
        private async Task ExecuteAddAttachPhotoCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachPhotoCommand));

            await GoToPage(typeof(AddPhotoPage), nameof(NavigationMessage.AttachPhoto), false, true);
        }

        /// <summary>
        /// Photo and HideEdit are true, with drawing and gallery false.
        /// </summary>
        private async Task ExecuteAddAttachPhotoNoEditCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddAttachPhotoCommand));

            await GoToPage(typeof(AddPhotoPage), nameof(NavigationMessage.AttachPhoto), false, true, false, true);
        }

        /// <summary>
        /// Only Gallery is true.
        /// </summary>
        private async Task ExecuteAddGalleryCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteAddGalleryCommand));

            await GoToPage(typeof(AddPhotoPage), nameof(NavigationMessage.AttachPhoto), false, false, true);
        }

        /// <summary>
        /// Entries are chosen by IdAllegatoGuid. PKID 0 asks for a new attachment, PKID -1 opens
        /// the map command, "Evidenza" opens the evidence page, and any other entry with a path is
        /// downloaded or shown.
        /// </summary>
        private async Task ExecuteOpenAttachCommand(Guid id)
        {
            await FunctionsHelper.Log(nameof(ExecuteOpenAttachCommand), id.ToString());

            var allegato = ListaAllegati.Where(w => w.IdAllegatoGuid == id).FirstOrDefault();

            if (allegato != null)
            {
                if (allegato.PKID == 0)
                {
                    if (IsEnabled)
                    {
                        // The add-attachment flow targets the open detail without saving it first,
                        // and only while the screen is enabled.
                        DettagliInseriti = new AuditRisposteDettaglio[] { DettaglioAperto };

                        MessagingCenter.Send(this, QuestionMessages.AggiungiAllegato.ToString());
                    }
                }
                else if (allegato.PKID == -1)
                {
                    if (IsEnabled)
                    {
                        DettagliInseriti = new AuditRisposteDettaglio[] { DettaglioAperto };

                        // The map command runs its own save and navigation through GoToPage.
                        AddAttachMappaCommand.Execute(null);
                    }
                }
                else if (allegato.TipoAllegato == "Evidenza")
                {
                    // Nothing happens if no evidence record matches the audit and id.
                    var evidenza = App.Database.GetAuditEvidenzeFromIdEvidenza(allegato.IdAudit, allegato.IdAllegatoGuid);

                    if (evidenza != null)
                    {
                        await GoToPage(typeof(AddEvidenzaPage), nameof(NavigationMessage.AttachEvidenza), false, false, false, false, evidenza);
                    }
                }
                else if (!string.IsNullOrEmpty(allegato.PathAllegato))
                {
                    // A file that is not yet downloaded cannot be opened offline, so the tap is
                    // ignored.
                    if (!allegato.Scaricato && !Settings.IsDeviceConnected)
                    {
                        return;
                    }

                    if (!allegato.Scaricato)
                    {
                        // After a download, PathAllegato holds the local path and the preview
                        // image is refreshed. The document viewer opens only on a later tap, once
                        // the entry counts as downloaded.
                        allegato.PathAllegato = await FunctionsHelper.DownloadFile(allegato);
                        GetImmagineAllegato(allegato);
                    }
                    else
                    {   
                        DependencyService.Get<IDocumentViewer>().ShowDocumentFile(allegato.PathAllegato);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the add-attachment flow target the open detail while the screen is enabled.
        /// </summary>
        private async Task ExecuteAttachCommand()
        {
            await FunctionsHelper.Log(nameof(ExecuteAttachCommand));
            if (IsEnabled)
            {
                DettagliInseriti = new AuditRisposteDettaglio[] { DettaglioAperto };
                MessagingCenter.Send(this, QuestionMessages.AggiungiAllegato.ToString());
            }
        }

        private async Task ExecuteDeleteAttachCommand(Guid id)
        {
            await FunctionsHelper.Log(nameof(ExecuteDeleteAttachCommand), id.ToString());

            var allegato = ListaAllegati.Where(w => w.IdAllegatoGuid == id).FirstOrDefault();
            
            if (allegato != null)
            {
                // PKID -1 is the map entry. Deleting it clears the map fields on the open detail
                // and removes no attachment record.
                if (allegato.PKID == -1)
                {
                    if (DettaglioAperto != null)
                    {
                        if (await App.ShowConfirmAlert(ConfermaCancellazione))
                        {
                            DettaglioAperto.IsMappata = false;
                            DettaglioAperto.NomeMappa = string.Empty;
                            DettaglioAperto.CoordinataX = null;
                            DettaglioAperto.CoordinataY = null;

                            App.Database.UpdateAuditRispostaDettaglio(DettaglioAperto);

                            // The cleared map is propagated with the "MOD_DETT" action.
                            await DuplicazioneHelper.CercaDettagliDaDuplicare(DettaglioAperto.IdAudit, DettaglioAperto.IdRispostaDettaglioGuid, DettaglioAperto.IdRispostaGuid, "MOD_DETT");

                            // Changing attachments puts the audit in the willBeCompleted state and
                            // refreshes the signatures of the answer.
                            await FunctionsHelper.UpdateStatoAudit(Audit, (int)eStatoAudit.willBeCompleted);
                            await App.Database.UpdateSignaturesAsync(DettaglioAperto.IdRispostaGuid);
                            // Reloads the attachment list so the cleared map entry goes away.
                            GetAllegati();
                        }
                    }
                }
                else
                {
                    if (await App.ShowConfirmAlert(ConfermaCancellazione))
                    {
                        // Evidence is removed through DeleteAuditEvidenza and passed on as "DEL".
                        // Other attachments are soft-deleted with Attivo false and a deletion
                        // time, and passed on as "CANC_ALL".
                        if (allegato.TipoAllegato == "Evidenza")
                        {
                            var evidenza = App.Database.GetAuditEvidenzeFromIdEvidenza(allegato.IdAudit, allegato.IdAllegatoGuid);
                            App.Database.DeleteAuditEvidenza(evidenza);

                            await DuplicazioneHelper.CercaEvidenzeDaDuplicare(evidenza.IdAudit, evidenza.IdEvidenza, evidenza.IdRispostaGuid, "DEL");
                        }
                        else
                        {
                            allegato.Attivo = false;
                            allegato.DataCancellazione = DateTime.Now;
                            App.Database.UpdateAuditAllegatoRisposta(allegato);

                            await DuplicazioneHelper.CercaAllegatiDaDuplicare(allegato.IdAudit, allegato.IdAllegatoGuid, allegato.IdRispostaGuid, "CANC_ALL");
                        }

                        await FunctionsHelper.UpdateStatoAudit(Audit, (int)eStatoAudit.willBeCompleted);
                        // This branch refreshes signatures through Domanda, so Domanda must be
                        // non-null here, unlike the map branch, which uses the open detail's
                        // IdRispostaGuid.
                        await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid);
                        GetAllegati();
                    }
                }
            }
        }
    }
}
