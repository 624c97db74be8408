/*
 * Backs the detail page for a nonconformity that must be tied to a text evidence record. It edits
 * an AuditRisposteDettaglio together with its AuditEvidenze text, saves both to the local
 * App.Database and opens the attachment pages. The constructor chooses edit or insert mode from
 * the details passed in. It then takes the evidence from the open detail, else from the navigation
 * parameter, else leaves a blank field that can be edited. InsertAction and UpdateAction validate
 * the form, write the rows, run DuplicazioneHelper after each write and then call UpdateDomanda.
 * Most attachment commands save first, directly or through GoToPage, so a stored detail exists
 * before the attachment page opens. Results reach the view only through MessagingCenter messages.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using AuditManager.Views;
using AuditManager.Views.Questionario.Popup;
using Plugin.AudioRecorder;
using Plugin.FilePicker.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    /// <summary>
    /// Adds the evidence text and its lock state to the detail form of DettaglioCommonViewModel.
    /// The attribute, state, text and attachment members used below are inherited, not declared
    /// here.
    /// </summary>
    public class DettaglioConEvidenzaViewModel : DettaglioCommonViewModel
    {

        /// <summary>
        /// Evidence text bound to the view. A value that is empty or exactly "\n" counts as missing
        /// in the checks below.
        /// </summary>
        private string testoEvidenza;
        public string TestoEvidenza
        {
            get { return testoEvidenza; }
            set { testoEvidenza = value; OnPropertyChanged(nameof(TestoEvidenza)); }
        }

        /// <summary>
        /// Whether the user can type the evidence text. It is switched off while a save runs and
        /// whenever an evidence record already exists.
        /// </summary>
        private bool isEnabledEvidenza;
        public bool IsEnabledEvidenza
        {
            get { return isEnabledEvidenza; }
            set { isEnabledEvidenza = value; OnPropertyChanged(nameof(IsEnabledEvidenza)); }
        }

        /// <summary>
        /// Evidence record the detail points to. It is loaded from the database, taken from the
        /// navigation parameter, or created by InsertAction. Null means a new one still has to be
        /// written.
        /// </summary>
        public AuditEvidenze Evidenza { get; set; }

        /// <summary>
        /// Evidence handed in through NavigationParameterModel. It is used only when the open
        /// detail has no IdAllegatoPerAzione.
        /// </summary>
        private AuditEvidenze evidenzaParametro;
        public AuditEvidenze EvidenzaParametro
        {
            get { return evidenzaParametro; }
            set { evidenzaParametro = value; OnPropertyChanged(nameof(EvidenzaParametro)); }
        }

        /// <summary>
        /// Builds nothing in this class. The commands, collections and AlertModel are set up only
        /// by the constructor that takes a NavigationParameterModel.
        /// </summary>
        public DettaglioConEvidenzaViewModel()
        {
        }

        /// <summary>
        /// Copies the audit context from the parameter, picks the edit or insert mode, builds every
        /// command and resolves which evidence the form shows.
        /// </summary>
        public DettaglioConEvidenzaViewModel(NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;

            Audit = parametro.Audit;
            Checklist = parametro.Checklist;
            Categoria = parametro.Categoria;
            Domanda = parametro.Domanda;
            Dettaglio = parametro.Dettaglio;
            // Categoria and Domanda from the parameter are dereferenced here, so both must be
            // non-null.
            PageTitle = Categoria.DescCategoria + " - " + Domanda.Testo;
            EvidenzaParametro = parametro.Evidenza;

            // A non-empty Dettaglio means an existing nonconformity is being edited. The first
            // item becomes the open detail, and a JSON clone keeps its starting values in
            // OldDettaglioAperto. Otherwise a blank detail starts insert mode with the attachment
            // list hidden.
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
                DettaglioAperto = new AuditRisposteDettaglio();
                ListaAllegatiVisibile = false;
                IsVisibleTestoNc1 = true;
                IsVisibleTestoTradotto = false;
            }

            // First audit type of this audit. Its NrCampiTestoNc decides how the text fields are
            // joined, and its TipoInCaricoA decides how many detail rows an insert writes.
            TipoAudit = App.Database.GetAuditTipiAudit(Audit.IdAudit).FirstOrDefault();

            AlertModel = new AlertModel
            {
                Title = AppResources.StringMissingFieldsFormTitle,
                OkButton = AppResources.LabelOK
            };

            ListaAllegati = new ObservableCollection<AuditAllegatiRisposta>();
            AllegatiDisponibili = new ObservableCollection<BottoneDomanda>();

            // Save and update pass their string straight on to InsertAction and UpdateAction.
            // There "S" sends GoBack after success and any other value keeps the page open.
            SaveDetailCommand = new Command<string>(async (s) => await ExecuteSaveDetailCommand(s));
            UpdateDetailCommand = new Command<string>(async (s) => await ExecuteUpdateDetailCommand(s));
            CancellaDettaglioCommand = new Command(async () => await ExecuteCancellaDettaglioCommand());
            ResetDetailCommand = new Command(() => ExecuteResetDetailCommand());
            OpenPickerCommand = new Command(() => ExecuteOpenPickerCommand());
            DataPrevistaRisoluzioneCommand = new Command<ObservableCollection<object>>((obj) => ExecuteDataPrevistaRisoluzioneCommand(obj));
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
            OpenAttachCommand = new Command<Guid>(async (Guid id) => await ExecuteOpenAttachCommand(id));
            AttachCommand = new Command(async () => await ExecuteAttachCommand());
            DeleteAttachCommand = new Command<Guid>(async (Guid id) => await ExecuteDeleteAttachCommand(id));
            StampaQRCodeCommand = new Command(async () => await ExecuteStampaQRCodeCommand());

            // Evidence source priority: the evidence already linked to the open detail, then the
            // one from the parameter, else an empty editable field. In the first two cases the
            // text is locked. If the linked record is not found in the database, Evidenza and the
            // text become null.
            if (DettaglioAperto.IdAllegatoPerAzione != null)
            {
                Evidenza = App.Database.GetAuditEvidenzeFromIdEvidenza(Audit.IdAudit, (Guid)DettaglioAperto.IdAllegatoPerAzione);
                IsEnabledEvidenza = false;
                TestoEvidenza = Evidenza != null ? Evidenza.Allegato : null;
            }
            else if (EvidenzaParametro != null)
            {
                Evidenza = EvidenzaParametro;
                IsEnabledEvidenza = false;
                TestoEvidenza = EvidenzaParametro.Allegato;
            }
            else
            {
                Evidenza = null;
                IsEnabledEvidenza = true;
                TestoEvidenza = string.Empty;
            }

            SoggettoAudit = App.Database.GetAuditSoggettiByAudit(Audit.IdAudit);
        }

        /// <summary>
        /// Checks the evidence text first. When it is missing, only the evidence message is put in
        /// AlertModel and CheckFormInsert is not run; otherwise the result is whatever
        /// CheckFormInsert returns. Example: TestoEvidenza "\n" returns false without checking any
        /// other field.
        /// </summary>
        public bool CheckFormEvidenzaInsert()
        {
            bool isOk = true;
            if (string.IsNullOrEmpty(TestoEvidenza) || TestoEvidenza.Equals("\n"))
            {
                isOk = false;
            }

            if (!isOk)
            {
                AlertModel.Description = AppResources.StringMissingFieldsFormDescriptionEvidenza;
            }
            else
            {
                isOk = CheckFormInsert();
            }

            return isOk;
        }

        /// <summary>
        /// Updates skip the evidence text check and rely only on CheckFormUpdate.
        /// </summary>
        public bool CheckFormEvidenzaUpdate()
        {
            return CheckFormUpdate();
        }

        /// <summary>
        /// Resets the form. With a stored evidence the text goes back to its Allegato, and the
        /// field is locked if that text is empty or "\n". Without one the text is cleared.
        /// SvuotaForm is called in both cases after the text is set.
        /// </summary>
        public void SvuotaEvidenzaForm()
        {
            if (Evidenza != null)
            {
                TestoEvidenza = Evidenza.Allegato;
                SvuotaForm();

                if (string.IsNullOrEmpty(TestoEvidenza) || TestoEvidenza.Equals("\n"))
                {
                    IsEnabledEvidenza = false;
                }
            }
            else
            {
                TestoEvidenza = string.Empty;
                SvuotaForm();
            }
        }

        /// <summary>
        /// Writes the edited open detail back to the database. Returns true only when the update
        /// reports at least one row. IsEnabled is false for the whole save and is set back to true
        /// on every path.
        /// </summary>
        public async Task<bool> UpdateAction(string s)
        {
            IsEnabled = false;
            // IsTextEnabled is saved and restored rather than forced to true, so text that was
            // read-only before the save stays read-only.
            var currentTextEnabled = IsTextEnabled;
            IsTextEnabled = false;
            var insertRows = 0;
            if (!CheckFormEvidenzaUpdate())
            {
                MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), AlertModel);
                IsEnabled = true;
                IsTextEnabled = currentTextEnabled;
            }
            else
            {
                // This is the same object as DettaglioAperto, so the assignments below also change
                // the open detail held in memory.
                AuditRisposteDettaglio dettaglioModificato = DettaglioAperto;

                dettaglioModificato.IdRisposteDettaglioAttributo1 = SelectedAttributo1?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdRisposteDettaglioAttributo2 = SelectedAttributo2?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdRisposteDettaglioAttributo3 = SelectedAttributo3?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdRisposteDettaglioAttributo4 = SelectedAttributo4?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdRisposteDettaglioAttributo5 = SelectedAttributo5?.IdRisposteDettaglioAttributo;
                dettaglioModificato.IdStatoNC = Stato.IdStatoNC;
                dettaglioModificato.IdUtenteModifica = Settings.UserId;
                dettaglioModificato.Nota = Nota;

                // With one text field the text is stored as it is. Otherwise the four fields are
                // joined with "|" and a trailing "|", so "a", "b", "", "d" gives "a|b||d|".
                if (TipoAudit.NrCampiTestoNc == 1)
                {
                    dettaglioModificato.Testo = TestoNc1;
                }
                else
                {
                    dettaglioModificato.Testo = TestoNc1 + "|" + TestoNc2 + "|" + TestoNc3 + "|" + TestoNc4 + "|";
                }

                if (DataPrevistaRisoluzioneAsString != null && DataPrevistaRisoluzioneAsString != "")
                {
                    // The picked date arrives as three parts: day, month key and year, for example
                    // "12", "Mar", "2024".
                    dettaglioModificato.DataPrevistaRisoluzione = Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]);
                }

                // insertRows is the row count reported by the update. It stays 0 when validation
                // fails, which leads into the failure branch below.
                insertRows = App.Database.UpdateAuditRispostaDettaglio(dettaglioModificato);

                // The change is propagated as "MOD_DETT" before DettagliInseriti is pointed at the
                // edited detail for the attachment steps that follow.
                await DuplicazioneHelper.CercaDettagliDaDuplicare(dettaglioModificato.IdAudit, dettaglioModificato.IdRispostaDettaglioGuid, dettaglioModificato.IdRispostaGuid, "MOD_DETT");
                DettagliInseriti = new AuditRisposteDettaglio[] { dettaglioModificato };
                IsTextEnabled = currentTextEnabled;
            }

            // On success UpdateDomanda runs, and GoBack is sent only for "S". With zero rows,
            // OperationFinished closes the OperationStarted sent by the command.
            if (insertRows > 0)
            {
                await UpdateDomanda();

                if (s.Equals("S"))
                {
                    MessagingCenter.Send(this, Messages.GoBack.ToString(), true);
                }

                IsEnabled = true;                
            }
            else
            {
                IsEnabled = true;
                MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
            }

            return (insertRows > 0);
        }

        /// <summary>
        /// Saves a new nonconformity. It first writes the evidence if none exists, then writes one
        /// or more details linked to it. Returns true when the summed row count is above zero, and
        /// the evidence row is part of that sum.
        /// </summary>
        public async Task<bool> InsertAction(string s)
        {
            IsEnabled = false;
            IsEnabledEvidenza = false;
            IsTextEnabled = false;
            var insertRows = 0;
            var isOk = CheckFormEvidenzaInsert();
            // Slot index into DettagliInseriti, used only by the loop over several attribute 4
            // values.
            int i = 0;
            if (!isOk)
            {
                MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), AlertModel);
                IsEnabled = true;
                IsTextEnabled = true;
                IsEnabledEvidenza = true;
            }
            else
            {
                // Salvo prima l'evidenza
                if (Evidenza == null)
                {
                    // A new evidence starts active and not yet synchronised. It is tied to the
                    // question through IdRispostaGuid but to no detail yet, and gets
                    // IdStatoNcCreazione 1.
                    Evidenza = new AuditEvidenze
                    {
                        Allegato = TestoEvidenza,
                        DataAllegato = DateTime.Now,
                        DataCreazione = DateTime.Now,
                        IdAudit = Audit.IdAudit,
                        IdRispostaGuid = Domanda.IdRispostaGuid,
                        Scaricato = true,
                        Attivo = true,
                        Sincronizzato = false,
                        DataSincronizzato = null,
                        IdRispostaDettaglio = null,
                        IdRispostaDettaglioGuid = null,
                        IdStatoNcCreazione = 1
                    };
 
                    // The evidence insert count seeds insertRows. When Evidenza already exists
                    // nothing is written here and insertRows stays 0.
                    insertRows = await App.Database.InsertAuditEvidenze(Evidenza);

                    // Duplication for the evidence runs as "INS" before any detail is written.
                    await DuplicazioneHelper.CercaEvidenzeDaDuplicare(Evidenza.IdAudit, Evidenza.IdEvidenza, Evidenza.IdRispostaGuid, "INS");
                }

                // Goes on when the evidence was written or reused with 0 rows. Only a negative
                // count skips the details, which leaves insertRows below 1 so the failure branch
                // runs.
                if (insertRows >= 0)
                {
                    // Preparo il dettaglio
                    AuditRisposteDettaglio nuovoDettaglio = new AuditRisposteDettaglio()
                    {
                        IdAudit = Audit.IdAudit,
                        IdRispostaGuid = Domanda.IdRispostaGuid,
                        IdRisposteDettaglioMacroAttributo1 = DettaglioAperto.IdRisposteDettaglioMacroAttributo1,
                        IdRisposteDettaglioMacroAttributo2 = DettaglioAperto.IdRisposteDettaglioMacroAttributo2,
                        IdRisposteDettaglioMacroAttributo3 = DettaglioAperto.IdRisposteDettaglioMacroAttributo3,
                        IdRisposteDettaglioMacroAttributo4 = DettaglioAperto.IdRisposteDettaglioMacroAttributo4,
                        IdRisposteDettaglioMacroAttributo5 = DettaglioAperto.IdRisposteDettaglioMacroAttributo5,
                        IdRisposteDettaglioAttributo1 = SelectedAttributo1?.IdRisposteDettaglioAttributo,
                        IdRisposteDettaglioAttributo2 = SelectedAttributo2?.IdRisposteDettaglioAttributo,
                        IdRisposteDettaglioAttributo3 = SelectedAttributo3?.IdRisposteDettaglioAttributo,
                        IdRisposteDettaglioAttributo4 = SelectedAttributo4?.IdRisposteDettaglioAttributo,
                        IdRisposteDettaglioAttributo5 = SelectedAttributo5?.IdRisposteDettaglioAttributo,
                        IdStatoNC = Stato.IdStatoNC,
                        IdUtenteModifica = Settings.UserId,
                        Nota = Nota,
                        Testo = TipoAudit.NrCampiTestoNc == 1 ? TestoNc1 : TestoNc1 + "|" + TestoNc2 + "|" + TestoNc3 + "|" + TestoNc4 + "|",
                        NcMultipla = Guid.NewGuid(),
                        IdAllegatoPerAzione = Evidenza.IdEvidenza
                    };

                    // nuovoDettaglio is only a template. Macro attributes come from the open
                    // detail and the others from the current selections. One fresh NcMultipla Guid
                    // is made for it, and IdAllegatoPerAzione links it to the evidence. The
                    // resolution date is added only when one was picked.
                    if (DataPrevistaRisoluzioneAsString != null && DataPrevistaRisoluzioneAsString != "")
                    {
                        nuovoDettaglio.DataPrevistaRisoluzione = Controls.CustomDatePicker.ToDate(DataPrevistaRisoluzioneAsDate[0], DataPrevistaRisoluzioneAsDate[1], DataPrevistaRisoluzioneAsDate[2]);
                    }

                    // With attribute 4 shown, TipoInCaricoA chooses between one row and one row
                    // per selected attribute 4. A null TipoInCaricoA makes ?.Equals give null,
                    // which is not true, so it takes the single-row path.
                    if (IsVisibleAttributo4)
                    {
                        if (TipoAudit.TipoInCaricoA?.Equals("M") != true)
                        {
                            // Each stored row is a new object built from the template with the
                            // copy constructor. Its duplication runs as "INS_DETT" right after its
                            // own insert.
                            DettagliInseriti = new AuditRisposteDettaglio[1];
                            AuditRisposteDettaglio dettToInsert = new AuditRisposteDettaglio(nuovoDettaglio);

                            insertRows += await App.Database.InsertAuditRispostaDettaglio(dettToInsert);

                            await DuplicazioneHelper.CercaDettagliDaDuplicare(dettToInsert.IdAudit, dettToInsert.IdRispostaDettaglioGuid, dettToInsert.IdRispostaGuid, "INS_DETT");
                            // insertRows is a running total that includes the evidence row, so
                            // this test passes whenever any earlier write in this call succeeded.
                            if (insertRows > 0)
                                DettagliInseriti[0] = dettToInsert; //holding the data inserted
                        }
                        else
                        {
                            // One slot per selected attribute 4 value. For example, three
                            // selections give three rows built from the same template, each with
                            // its own IdRisposteDettaglioAttributo4, stored at i = 0, 1 and 2.
                            DettagliInseriti = new AuditRisposteDettaglio[SelectedListAttributo4.Count];
                            foreach (var attributo in SelectedListAttributo4)
                            {
                                AuditRisposteDettaglio dettToInsert = new AuditRisposteDettaglio(nuovoDettaglio)
                                {
                                    IdRisposteDettaglioAttributo4 = (attributo as RisposteDettaglioAttributo).IdRisposteDettaglioAttributo
                                };
                                insertRows += await App.Database.InsertAuditRispostaDettaglio(dettToInsert);

                                await DuplicazioneHelper.CercaDettagliDaDuplicare(dettToInsert.IdAudit, dettToInsert.IdRispostaDettaglioGuid, dettToInsert.IdRispostaGuid, "INS_DETT");
                                if (insertRows > 0)
                                    DettagliInseriti[i] = dettToInsert; //holding the data inserted
                                i++;
                            }
                        }
                    }
                    else
                    {
                        // Salvo il dettaglio NC aperta dalla risposta
                        DettagliInseriti = new AuditRisposteDettaglio[1];
                        // Without attribute 4 a single row is written, the same way as the non-"M"
                        // path.
                        AuditRisposteDettaglio dettToInsert = new AuditRisposteDettaglio(nuovoDettaglio);

                        insertRows += await App.Database.InsertAuditRispostaDettaglio(dettToInsert);

                        await DuplicazioneHelper.CercaDettagliDaDuplicare(dettToInsert.IdAudit, dettToInsert.IdRispostaDettaglioGuid, dettToInsert.IdRispostaGuid, "INS_DETT");
                        if (insertRows > 0)
                            DettagliInseriti[0] = dettToInsert; //holding the data inserted
                    }
                }
            }

            // On success UpdateDomanda runs first. What follows then depends on s.
            if (insertRows > 0)
            {
                await UpdateDomanda();

                if (s.Equals("S"))
                {
                    // Dettaglio is null when the page was opened with no details, and after "S"
                    // the user is asked whether to open another nonconformity. A Dettaglio that is
                    // empty but not null goes back instead.
                    if (Dettaglio == null)
                    {
                        ConfirmModel nuovaNC = new ConfirmModel()
                        {
                            Title = AppResources.StringNuovoDettaglioOK,
                            Description = AppResources.StringNuovaNC,
                            OkButton = AppResources.LabelSi,
                            KoButton = AppResources.LabelNO
                        };

                        MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), nuovaNC);
                    }
                    else
                    {
                        MessagingCenter.Send(this, Messages.GoBack.ToString(), true);
                    }
                }
                else
                {
                    // With any value other than "S" the page stays open and the inserted rows
                    // become Dettaglio. Later saves from this page, such as the one in GoToPage,
                    // then take the update path instead of inserting again.
                    Dettaglio = DettagliInseriti;
                    DettaglioAperto = DettagliInseriti?.FirstOrDefault();
                }

                IsEnabled = true;                
            }
            else
            {
                IsEnabled = true;
                MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
            }

            IsTextEnabled = true;
            // The evidence field stays editable only while no evidence exists. After a successful
            // evidence insert, Evidenza is set and the field locks.
            IsEnabledEvidenza = Evidenza == null;

            return (insertRows > 0);
        }

        /// <summary>
        /// Saves first: an update when details exist, otherwise an insert, both with "F" so no
        /// GoBack is sent. Only after that does it send parametroAzione with a parameter built by
        /// GeneraParametro. The drawing, photo, gallery and hide-edit flags are copied only when
        /// the target is AddPhotoPage, and the evidence is passed on only when given. A failed save
        /// sends OperationFinished instead.
        /// </summary>
        public async Task GoToPage(Type pagina, string parametroAzione, bool disegno = false, bool photo = false, bool gallery = false, bool hideEdit = false, AuditEvidenze evidenza = null)
        {
            bool insertOk;
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                insertOk = await UpdateAction("F");
            }
            else
            {
                insertOk = await InsertAction("F");
            }

            if (insertOk)
            {
                NavigationParameterModel parametro = GeneraParametro();
                parametro.TargetType = pagina;
                parametro.Titolo = GeneraTestoCompleto();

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

                if (evidenza != null)
                {
                    parametro.Evidenza = evidenza;
                }

                // Sent with object as the sender type, so a subscriber must register for object
                // rather than for this view model to receive it.
                MessagingCenter.Send((object)this, parametroAzione, parametro);
            }
            else
            {
                MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
            }
        }

        #region Commands

        /// <summary>
        /// Opens the busy state and logs. The closing messages come from InsertAction, which is
        /// also reached through GoToPage with "F".
        /// </summary>
        async Task ExecuteSaveDetailCommand(string s)
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteSaveDetailCommand", s);
            await InsertAction(s);
        }

        async Task ExecuteUpdateDetailCommand(string s)
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteUpdateDetailCommand", s);
            await UpdateAction(s);
        }

        /// <summary>
        /// Deletes the open detail after the user confirms. The answer of its question may be
        /// reset, and then the view is sent back.
        /// </summary>
        async Task ExecuteCancellaDettaglioCommand()
        {
            await FunctionsHelper.Log("ExecuteCancellaDettaglioCommand");
            if (await App.ShowConfirmAlert(ConfermaCancellazione))
            {
                // Soft delete: the row stays in the database with Attivo false, a deletion time
                // and the user. It is written back and propagated as "DEL_DETT".
                DettaglioAperto.Attivo = false;
                DettaglioAperto.DataCancellazione = DateTime.Now;
                DettaglioAperto.IdUtenteModifica = Settings.UserId;

                App.Database.UpdateAuditRispostaDettaglio(DettaglioAperto);

                await DuplicazioneHelper.CercaDettagliDaDuplicare(DettaglioAperto.IdAudit, DettaglioAperto.IdRispostaDettaglioGuid, DettaglioAperto.IdRispostaGuid, "DEL_DETT");

                // Domanda is used when set. Otherwise the question is fetched by the detail's
                // IdRispostaGuid.
                AuditDomandeRisposte domandaParametro = Domanda ?? App.Database.GetAuditDomandaByIdRisposta(Audit.IdAudit, DettaglioAperto.IdRispostaGuid);

                // The answer changes only when the question has no nonconformities left, its
                // IdTipoDomanda is 1, 2, 9, 10 or 11 and its answer is "0". It is then set to "1",
                // stored, its signatures are updated and duplication runs. Example: type 2, answer
                // "0" and zero nonconformities counted becomes "1"; answer "1" or type 3 is left
                // unchanged.
                if (await App.Database.ContaNcAsync(Audit.IdAudit, domandaParametro.IdRispostaGuid) == 0 && new[] { 1, 2, 9, 10, 11 }.Contains(domandaParametro.IdTipoDomanda) && !string.IsNullOrEmpty(domandaParametro.Risposta) && domandaParametro.Risposta.Equals("0"))
                {
                    domandaParametro.Risposta = "1";
                    await App.Database.UpdateAuditDomandeRisposteAsync(domandaParametro);
                    await App.Database.UpdateSignaturesAsync(domandaParametro.IdRispostaGuid);
                    DuplicazioneHelper.CercaRisposteDaDuplicare(domandaParametro.IdAudit, domandaParametro.IdDomanda ?? 0, "");
                }

                // Cleared before GoBack so the view model no longer points at the deleted detail.
                DettaglioAperto = null;
                MessagingCenter.Send(this, Messages.GoBack.ToString(), true);
            }
        }

        /// <summary>
        /// Reset keeps or restores the evidence text according to SvuotaEvidenzaForm instead of
        /// always clearing it.
        /// </summary>
        void ExecuteResetDetailCommand()
        {
            SvuotaEvidenzaForm();
        }

        void ExecuteOpenPickerCommand()
        {
            MessagingCenter.Send(this, Messages.OpenPicker.ToString());
        }

        /// <summary>
        /// Builds the display text by replacing the DateTimeFormat token inside StringEntroData
        /// with the picked date formatted the same way. The attachment list is then shown only if
        /// the form passes the check for the current mode and at least one attachment button
        /// exists.
        /// </summary>
        void ExecuteDataPrevistaRisoluzioneCommand(ObservableCollection<object> obj)
        {
            // The picked date is the one saved.
            DataPrevistaRisoluzioneAsDate = obj;
            DataPrevistaRisoluzioneAsString = AppResources.StringEntroData.Replace(Constants.DateTimeFormat, Controls.CustomDatePicker.ToDate(obj[0], obj[1], obj[2]).ToString(Constants.DateTimeFormat));
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                // In insert mode the check can also set AlertModel.Description when the evidence
                // text is empty, even though no alert is shown here.
                ListaAllegatiVisibile = CheckFormEvidenzaUpdate() && AllegatiDisponibili.Count() > 0;
            }
            else
            {
                ListaAllegatiVisibile = CheckFormEvidenzaInsert() && AllegatiDisponibili.Count() > 0;
            }

        }

        /// <summary>
        /// Runs SyncDB(false) through ToggleSync. It then calls InitText, InitCombobox and
        /// InitRisoluzione before ending the busy state.
        /// </summary>
        async Task ExecuteSyncCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteSyncCommand");
            await ToggleSync(() => SyncDB(false));
            InitText();
            InitCombobox();
            InitRisoluzione();
            MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
        }

        /// <summary>
        /// Needs a non-empty Dettaglio. The printer popup receives the first detail's
        /// IdRispostaDettaglioGuid as text.
        /// </summary>
        async Task ExecuteStampaQRCodeCommand()
        {
            var popup = new PopupSelectPrinterPage(Dettaglio.FirstOrDefault().IdRispostaDettaglioGuid.ToString());
            await PopupNavigation.Instance.PushAsync(popup);
        }

        /// <summary>
        /// Saves the form and then attaches a file picked from the filesystem to the details just
        /// saved.
        /// </summary>
        async Task ExecuteAddAttachFsCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachFsCommand");
            bool insertOk;
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                insertOk = await UpdateAction("F");
            }
            else
            {
                insertOk = await InsertAction("F");
            }

            // On a failed save nothing more is sent here, because both save actions already send
            // OperationFinished when no rows are written.
            if (insertOk)
            {
                // DettagliInseriti, filled by the save just done, tells SaveFileFromFilesystem
                // which details receive the file.
                var savedRows = await AttachHelper.SaveFileFromFilesystem(Audit.IdAudit, Domanda.IdRispostaGuid, DettagliInseriti);
                if (savedRows > 0)
                {
                    // Only when a file was saved does the audit move to StatoAudit.Lavorazione and
                    // the question's signatures update. Both messages below carry that outcome.
                    await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                    await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid);
                }
                MessagingCenter.Send(this, Messages.OperationFinished.ToString(), savedRows > 0);
                MessagingCenter.Send(this, Messages.GoBack.ToString(), savedRows > 0);
            }
        }

        /// <summary>
        /// Only logs between the start and finish messages. No page opens and nothing is saved.
        /// </summary>
        async Task ExecuteAddAttachBarcodeCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachBarcodeCommand");
            MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
        }

        /// <summary>
        /// Saves through GoToPage, then asks the view to open AddMappaturaPage with the AttachMappa
        /// message.
        /// </summary>
        async Task ExecuteAddAttachMappaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachMappaCommand");
            await GoToPage(typeof(AddMappaturaPage), NavigationMessage.AttachMappa.ToString());
        }

        /// <summary>
        /// Only logs between the start and finish messages, with no save.
        /// </summary>
        async Task ExecuteAddAttachDocumentiCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachDocumentiCommand");
            MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
        }

        /// <summary>
        /// Only logs between the start and finish messages, with no save.
        /// </summary>
        async Task ExecuteAddAttachTabellaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachTabellaCommand");
            MessagingCenter.Send(this, Messages.OperationFinished.ToString(), true);
        }

        /// <summary>
        /// Saves, then opens AddEvidenzaPage without an existing evidence, so a new one is added
        /// there.
        /// </summary>
        async Task ExecuteAddAttachEvidenzaCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachEvidenzaCommand");
            await GoToPage(typeof(AddEvidenzaPage), NavigationMessage.AttachEvidenza.ToString());
        }

        /// <summary>
        /// Saves, then opens AddAudioPage with the AttachAudio message.
        /// </summary>
        async Task ExecuteAddAttachAudioCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachAudioCommand");

            await GoToPage(typeof(AddAudioPage), NavigationMessage.AttachAudio.ToString());
        }

        /// <summary>
        /// Saves, then opens AddVideoPage with the AttachVideo message.
        /// </summary>
        async Task ExecuteAddAttachVideoCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachVideoCommand");

            await GoToPage(typeof(AddVideoPage), NavigationMessage.AttachVideo.ToString());
        }

        /// <summary>
        /// The photo-page commands differ only in their flags: drawing sets Drawing, photo sets
        /// Photo, the no-edit variant sets Photo and HideEdit, and gallery sets Gallery.
        /// </summary>
        async Task ExecuteAddAttachDrawingCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachDrawingCommand");
            await GoToPage(typeof(AddPhotoPage), NavigationMessage.AttachPhoto.ToString(), true);
        }

        async Task ExecuteAddAttachPhotoCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachPhotoCommand");
            await GoToPage(typeof(AddPhotoPage), NavigationMessage.AttachPhoto.ToString(), false, true);
        }

        async Task ExecuteAddAttachPhotoNoEditCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddAttachPhotoCommand");
            await GoToPage(typeof(AddPhotoPage), NavigationMessage.AttachPhoto.ToString(), false, true, false, true);
        }

        async Task ExecuteAddGalleryCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteAddGalleryCommand");
            await GoToPage(typeof(AddPhotoPage), NavigationMessage.AttachPhoto.ToString(), false, false, true);
        }

        /// <summary>
        /// Handles a tap on an attachment row, looked up by its IdAllegatoGuid. Unknown ids do
        /// nothing.
        /// </summary>
        async Task ExecuteOpenAttachCommand(Guid id)
        {
            await FunctionsHelper.Log("ExecuteOpenAttachCommand", id.ToString());
            var allegato = ListaAllegati.Where(w => w.IdAllegatoGuid == id).FirstOrDefault();

            if (allegato != null)
            {
                // PKID 0 and -1 are handled as actions, not files. 0 asks the view to add an
                // attachment and -1 runs the map command. Both act only while IsEnabled, after
                // DettagliInseriti is pointed at the open detail.
                if (allegato.PKID == 0)
                {
                    if (IsEnabled)
                    {
                        DettagliInseriti = new AuditRisposteDettaglio[] { DettaglioAperto };
                        MessagingCenter.Send(this, QuestionMessages.AggiungiAllegato.ToString());
                    }
                }
                else if (allegato.PKID == -1)
                {
                    if (IsEnabled)
                    {
                        DettagliInseriti = new AuditRisposteDettaglio[] { DettaglioAperto };
                        AddAttachMappaCommand.Execute(null);
                    }
                }
                else if (allegato.TipoAllegato == "Evidenza")
                {
                    // Evidence entries are reloaded from the database and opened on
                    // AddEvidenzaPage. GoToPage saves the form before it navigates.
                    var file = App.Database.GetAuditEvidenzeFromIdEvidenza(allegato.IdAudit, allegato.IdAllegatoGuid);
                    if (file != null)
                    {
                        await GoToPage(typeof(AddEvidenzaPage), NavigationMessage.AttachEvidenza.ToString(), false, false, false, false, file);
                    }
                }
                else if (!string.IsNullOrEmpty(allegato.PathAllegato))
                {
                    // A file not yet downloaded cannot be fetched while the device is offline, so
                    // the tap is ignored.
                    if (!allegato.Scaricato && !Settings.IsDeviceConnected)
                    {
                        return;
                    }

                    if (!allegato.Scaricato)
                    {
                        // After a download the new path is stored on the item and
                        // GetImmagineAllegato is called. The document viewer opens only files
                        // already downloaded.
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
        /// Acts only while IsEnabled. It points DettagliInseriti at the open detail so the
        /// add-attachment handler knows the target.
        /// </summary>
        async Task ExecuteAttachCommand()
        {
            await FunctionsHelper.Log("ExecuteAttachCommand");

            if (IsEnabled)
            {
                DettagliInseriti = new AuditRisposteDettaglio[] { DettaglioAperto };
                MessagingCenter.Send(this, QuestionMessages.AggiungiAllegato.ToString());
            }
        }

        /// <summary>
        /// Removes an attachment row after the user confirms. The action depends on whether the row
        /// is the map entry, an evidence or a stored file.
        /// </summary>
        async Task ExecuteDeleteAttachCommand(Guid id)
        {
            await FunctionsHelper.Log("ExecuteDeleteAttachCommand", id.ToString());
            var allegato = ListaAllegati.Where(w => w.IdAllegatoGuid == id).FirstOrDefault();

            if (allegato != null)
            {
                // PKID -1 is the map entry. Deleting it clears the mapping flag, name and
                // coordinates on the open detail, saves it and propagates the change as
                // "MOD_DETT", then reloads the list.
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
                        
                            await DuplicazioneHelper.CercaDettagliDaDuplicare(DettaglioAperto.IdAudit, DettaglioAperto.IdRispostaDettaglioGuid, DettaglioAperto.IdRispostaGuid, "MOD_DETT");

                            await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                            await App.Database.UpdateSignaturesAsync(DettaglioAperto.IdRispostaGuid, false);
                            GetAllegati();
                        }
                    }
                }
                else
                {
                    if (await App.ShowConfirmAlert(ConfermaCancellazione))
                    {
                        // An evidence is removed through DeleteAuditEvidenza and propagated as
                        // "DEL". Other attachments are soft-deleted with Attivo false and a
                        // deletion time, and propagated as "CANC_ALL".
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

                            App.Database.UpdateAuditAllegatoRisposta(allegato, false);

                            await DuplicazioneHelper.CercaAllegatiDaDuplicare(allegato.IdAudit, allegato.IdAllegatoGuid, allegato.IdRispostaGuid, "CANC_ALL");
                        }

                        // In both cases the audit goes back to Lavorazione, the question's
                        // signatures are updated with false and the attachment list is reloaded.
                        await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                        await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);
                        GetAllegati();
                    }
                }
            }
        }

        #endregion
    }
}
