/*
 * Lets the user write a new text note for an audit answer or edit an existing one. The constructor
 * copies the audit, checklist, category, question, detail rows and any existing note from the
 * navigation parameter, builds the title, wires the save command and then calls SetVisibilities,
 * which allows editing only for audits below Completato in a non-read-only category and hides
 * every shared toolbar action. Saving validates the text, then either inserts new rows built by
 * CreateEvidenza or updates the existing note. When the row count is positive it moves the audit
 * to Lavorazione, resets the answer's signatures and sends GoBack. MessagingCenter carries the
 * OperationStarted and OperationFinished messages, the alert and the navigation request to the
 * view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Shared;
using AuditManager.Views;
using Plugin.Settings;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    /// <summary>
    /// View model for the written-note screen: creates a note for the answer, one per detail row
    /// when there are any, or edits an existing note.
    /// </summary>
    public class AddEvidenzaViewModel : BaseViewModel
    {
        #region "Properties"
        private string pageTitle = string.Empty;
        public string PageTitle
        {
            get { return pageTitle; }
            set
            {
                pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        private Audit audit;
        public Audit Audit
        {
            get { return audit; }
            set
            {
                audit = value;
                OnPropertyChanged(nameof(Audit));
            }
        }

        private AuditChecklist checklist;
        public AuditChecklist Checklist
        {
            get { return checklist; }
            set
            {
                checklist = value;
                OnPropertyChanged(nameof(Checklist));
            }
        }

        private AuditCategorie categoria;
        public AuditCategorie Categoria
        {
            get { return categoria; }
            set
            {
                categoria = value;
                OnPropertyChanged(nameof(Categoria));
            }
        }

        private AuditDomandeRisposte domanda;
        public AuditDomandeRisposte Domanda
        {
            get { return domanda; }
            set
            {
                domanda = value;
                OnPropertyChanged(nameof(Domanda));
            }
        }

        private AuditRisposteDettaglio[] dettaglio;
        public AuditRisposteDettaglio[] Dettaglio
        {
            get { return dettaglio; }
            set
            {
                dettaglio = value;
                OnPropertyChanged(nameof(Dettaglio));
            }
        }

        private AuditEvidenze evidenza;
        public AuditEvidenze Evidenza
        {
            get { return evidenza; }
            set 
            { 
                evidenza = value;
                OnPropertyChanged(nameof(Evidenza));
            }
        }

        private string testoEvidenza = string.Empty;
        public string TestoEvidenza
        {
            get { return testoEvidenza; }
            set
            {
                testoEvidenza = value;
                OnPropertyChanged(nameof(TestoEvidenza));
            }
        }

        public Command<string> SaveAttachCommand { get; set; }
        #endregion

        #region "Constructor"
        /// <summary>
        /// Categoria and Domanda are dereferenced for the title, so both must be set in parametro;
        /// Evidenza may be null, and null means a new note will be created.
        /// </summary>
        public AddEvidenzaViewModel(NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;

            Audit = parametro.Audit;
            Checklist = parametro.Checklist;
            Categoria = parametro.Categoria;
            Domanda = parametro.Domanda;
            Dettaglio = parametro.Dettaglio;
            Evidenza = parametro.Evidenza;
            // For example, category "Safety" and question "Exits clear?" give "Safety - Exits
            // clear?"; " - " and parametro.Titolo are appended only when there is at least one
            // detail row.
            PageTitle = (Categoria.DescCategoria) + " - " + Domanda.Testo;
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                PageTitle += " - " + parametro.Titolo;
            }
            // An existing note puts the screen in edit mode and preloads its text.
            if (Evidenza != null)
            {
                TestoEvidenza = Evidenza.Allegato;
            }

            //Comandi
            SaveAttachCommand = new Command<string>(async (string s) => await ExecuteSaveAttachCommand(s));

            //Imposta la visibilità dei comandi
            SetVisibilities();
        }
        #endregion

        #region "Metodi"
        public void SetVisibilities()
        {
            // This is computed once, in the constructor, so later changes to the audit state or
            // the category's read-only flag do not update it on this screen.
            IsEnabled = (Audit.IdStato < (int)StatoAudit.Completato && !Categoria.Readonly);
            AllegatoPrincipaleVisible = false;
            AddAuditVisible = false;
            SearchVisible = false;
            FilterVisible = false;
            AddDomandaVisible = false;
            RispostaMultiplaVisible = false;
            DettaglioAuditVisible = false;
            StampaVisible = false;
            ListaLavoriVisible = false;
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
            CompletaVisible = false;
            TakePhotoButtonVisible = false;
        }

        /// <summary>
        /// Builds a new active, unsynchronised note for this audit and answer; the caller sets the
        /// detail fields.
        /// </summary>
        private AuditEvidenze CreateEvidenza(string testo)
        {
            // Scaricato true, Sincronizzato false and a null sync date mark the row as created
            // locally and not yet synchronised; both dates are local time from DateTime.Now, read
            // in two separate calls.
            AuditEvidenze evidenza = new AuditEvidenze
            {
                Allegato = testo,
                DataAllegato = DateTime.Now,
                DataCreazione = DateTime.Now,
                IdAudit = Audit.IdAudit,
                IdRispostaGuid = Domanda.IdRispostaGuid,
                Scaricato = true,
                Attivo = true,
                Sincronizzato = false,
                DataSincronizzato = null
            };
            return evidenza;
        }

        /// <summary>
        /// The emptiness check reads the bound TestoEvidenza property, while the text that is
        /// stored comes from the command parameter testo.
        /// </summary>
        private async Task ExecuteSaveAttachCommand(string testo)
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteSaveAttachCommand));

            // IsEnabled stays false until an exit below sets it back to true; the success path
            // leaves it false while the view is sent GoBack.
            IsEnabled = false;
            var lista = new List<AuditEvidenze>();
            // This stays 0 unless an insert or update returns a count, and 0 leads to the branch
            // that re-enables the screen without navigating.
            int insertedRows = 0;

            try
            {
                // Text that is empty or only a single newline counts as missing.
                if (String.IsNullOrEmpty(TestoEvidenza) || TestoEvidenza.Equals("\n"))
                {
                    //Campi obbligatori non inseriti
                    AlertModel message = new AlertModel
                    {
                        Title = Resx.AppResources.StringMissingFieldsFormTitle,
                        Description = Resx.AppResources.StringMissingFieldsFormEvidenza,
                        OkButton = Resx.AppResources.LabelOK
                    };
                    // The alert model carries the title, description and OK label from resources,
                    // and the view's DisplayAlertMessage subscriber shows it.
                    MessagingCenter.Send(this, Messages.DisplayAlertMessage.ToString(), message);
                    // The validation path ends the operation itself, because nothing after it
                    // runs.
                    MessagingCenter.Send(this, Messages.OperationFinished.ToString());
                    IsEnabled = true;
                }
                else
                {
                    // A null Evidenza selects insert mode; a note passed in through the navigation
                    // parameter selects update mode.
                    if (Evidenza == null)
                    {
                        // One note row is written per detail row, each copying that row's
                        // non-conformity state; with no detail rows a single row is written and
                        // marked Aperta.
                        if (Dettaglio != null && Dettaglio.Count() > 0)
                        {
                            // For example, three detail rows give three rows with the same text,
                            // audit and answer ids, differing only in their detail ids and their
                            // IdStatoNcCreazione.
                            foreach (var rd in Dettaglio)
                            {
                                AuditEvidenze evidenza = CreateEvidenza(testo);
                                evidenza.IdRispostaDettaglio = rd.IdRispostaDettaglio;
                                evidenza.IdRispostaDettaglioGuid = rd.IdRispostaDettaglioGuid;
                                evidenza.IdStatoNcCreazione = rd.IdStatoNC;
                                lista.Add(evidenza);
                            }
                        }
                        else
                        {
                            AuditEvidenze evidenza = CreateEvidenza(testo);
                            evidenza.IdRispostaDettaglio = null;
                            evidenza.IdRispostaDettaglioGuid = null;
                            evidenza.IdStatoNcCreazione = (int)EnumStatiNC.Aperta;
                            lista.Add(evidenza);
                        }
                        // The whole list goes to the database in one call, and its return value is
                        // the count tested below.
                        insertedRows = await App.Database.InsertAuditEvidenzeList(lista);
                    }
                    else
                    {
                        // Editing clears the sync flag and date so the changed note is sent again.
                        Evidenza.Allegato = testo;
                        Evidenza.DataModifica = DateTime.Now;
                        Evidenza.Attivo = true;
                        Evidenza.Sincronizzato = false;
                        Evidenza.DataSincronizzato = null;
                        // Only the note passed in is updated here; no new rows are created in edit
                        // mode, even when detail rows exist.
                        insertedRows = await App.Database.UpdateAuditEvidenzaAsync(Evidenza);
                        // After the update, other notes found to match the edited one are also
                        // handled, tagged "MOD".
                        await DuplicazioneHelper.CercaEvidenzeDaDuplicare(Evidenza.IdAudit, Evidenza.IdEvidenza, Evidenza.IdRispostaGuid, "MOD");
                    }
                    // Both insert and update report affected rows; zero skips the state change and
                    // navigation, ends the operation and re-enables the screen.
                    if (insertedRows > 0)
                    {
                        // The audit state change and the signature reset with false for this
                        // answer run only after a positive row count, so a save that writes
                        // nothing leaves both unchanged.
                        await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                        await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);
                        MessagingCenter.Send(this, Messages.GoBack.ToString());
                    }
                    else
                    {
                        MessagingCenter.Send(this, Messages.OperationFinished.ToString());
                        IsEnabled = true;
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception is logged with its message only and is not rethrown; the user sees
                // no alert on this path, and the operation is ended and the screen re-enabled.
                await FunctionsHelper.Log(nameof(ExecuteSaveAttachCommand), ex.Message);
                MessagingCenter.Send(this, Messages.OperationFinished.ToString());
                IsEnabled = true;
            }
        }

        #endregion
    }
}
