/*
 * Drives a page that records one audio clip for an audit question, plays it back and saves it as
 * an attachment. The constructor copies the audit, checklist, category, question and detail rows
 * from the navigation parameter, builds the title, wires three commands, hides the shared toolbar
 * flags, and creates the recorder and the player. Recording and playback share the seconds and
 * minutes counters, the Minuti and Secondi strings, and counterTimerId, which lets only the newest
 * once-per-second timer keep ticking. Saving reads the recorder's file path, stores it through
 * AttachHelper, updates the audit state and the signatures, and then sends a GoBack message.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Shared;
using AuditManager.Shared.Types;
using AuditManager.Views;
using Plugin.AudioRecorder;
using Plugin.Settings;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class AddAudioViewModel : BaseViewModel
    {
        #region "Fields"
        /// <summary>
        /// Replaced by InitRecorder each time a new recording starts, so its FilePath always comes
        /// from AttachHelper for the current audit; play and save read the file path back from it.
        /// </summary>
        AudioRecorderService recorder;
        AudioPlayer player;
        /// <summary>
        /// Elapsed-time counters shared by the recording and playback timers; each start resets
        /// both to zero before the first tick.
        /// </summary>
        int seconds;
        int minutes;
        /// <summary>
        /// Incremented every time a timer starts; each callback keeps the value it started with and
        /// stops itself once the field has moved on, so at most one counter updates Minuti and
        /// Secondi.
        /// </summary>
        int counterTimerId;
        #endregion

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

        private bool isTimerRunning;
        public bool IsTimerRunning
        {
            get { return isTimerRunning; }
            set
            {
                isTimerRunning = value;
                OnPropertyChanged(nameof(IsTimerRunning));
            }
        }

        private bool isPlaying;
        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                isPlaying = value;
                OnPropertyChanged(nameof(IsPlaying));
            }
        }

        private bool isPlayEnabled;
        public bool IsPlayEnabled
        {
            get { return isPlayEnabled; }
            set
            {
                isPlayEnabled = value;
                OnPropertyChanged(nameof(IsPlayEnabled));
            }
        }

        private bool isRecordEnabled = true;
        public bool IsRecordEnabled
        {
            get { return isRecordEnabled; }
            set
            {
                isRecordEnabled = value;
                OnPropertyChanged(nameof(IsRecordEnabled));
            }
        }

        private string recordButtonImage;
        public string RecordButtonImage
        {
            get { return recordButtonImage; }
            set
            {
                recordButtonImage = value;
                OnPropertyChanged(nameof(RecordButtonImage));
            }
        }

        private string pathAudioFile = string.Empty;
        public string PathAudioFile
        {
            get { return pathAudioFile; }
            set
            {
                pathAudioFile = value;
                OnPropertyChanged(nameof(PathAudioFile));
            }
        }

        private string minuti = string.Empty;
        public string Minuti
        {
            get { return minuti; }
            set 
            {
                minuti = value;
                OnPropertyChanged(nameof(Minuti));
            }
        }

        private string secondi = string.Empty;
        public string Secondi
        {
            get { return secondi; }
            set 
            { 
                secondi = value;
                OnPropertyChanged(nameof(Secondi));
            }
        }

        public Command SaveAttachCommand { get; set; }
        public Command RecordCommand { get; set; }
        public Command PlayCommand { get; set; }
        #endregion

        #region "Constructor"
        /// <summary>
        /// The parameter must carry Audit, Categoria and Domanda, because the title,
        /// SetVisibilities and InitRecorder read their members directly.
        /// </summary>
        public AddAudioViewModel(NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;

            Audit = parametro.Audit;
            Checklist = parametro.Checklist;
            Categoria = parametro.Categoria;
            Domanda = parametro.Domanda;
            Dettaglio = parametro.Dettaglio;
            // Builds a title such as "Category - Question"; " - " plus Titolo is appended only
            // when Dettaglio has at least one element.
            PageTitle = (Categoria.DescCategoria) + " - " + Domanda.Testo;
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                PageTitle += " - " + parametro.Titolo;
            }

            //Comandi
            SaveAttachCommand = new Command( async () => await ExecuteSaveAttachCommand());
            RecordCommand = new Command(async () => await ExecuteRecordCommand());
            PlayCommand = new Command(() => ExecutePlayCommand());

            //Imposta la visibilità dei comandi
            SetVisibilities();

            //Inizializza il registratore audio
            InitRecorder();

            //Inizializza il player del registratore
            player = new AudioPlayer();
            // Playback that runs to the end re-enables the buttons through this handler, while a
            // pause is handled in PlayAudio.
            player.FinishedPlaying += Player_FinishedPlaying;
        }
        #endregion

        #region "Metodi"
        /// <summary>
        /// True enables record, play and the page together and shows the rec icon; false disables
        /// all three and shows the stop icon, which is the state used while recording.
        /// </summary>
        private void ToggleButtons(bool value)
        {
            IsRecordEnabled = value;
            IsPlayEnabled = value;
            IsEnabled = value;
            if (value)
            {
                RecordButtonImage = FunctionsHelper.SetImageString("icon_rec.png");
            }
            else
            {
                RecordButtonImage = FunctionsHelper.SetImageString("icon_stop.png");
            }
        }
        public void SetVisibilities()
        {
            // Editing is allowed only while the audit state is below Completato and the category
            // is not Readonly, so a completed audit opens with editing disabled.
            IsEnabled = (Audit.IdStato < (int)StatoAudit.Completato && !Categoria.Readonly);
            // Every shared toolbar flag from the base view model is switched off, so the page
            // shows none of those actions.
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
        private void InitRecorder()
        {
            // With StopRecordingAfterTimeout set to false, the 15-second TotalAudioTimeout does
            // not end the recording on its own.
            recorder = new AudioRecorderService
            {
                StopRecordingAfterTimeout = false,
                TotalAudioTimeout = TimeSpan.FromSeconds(15),
                AudioSilenceTimeout = TimeSpan.FromSeconds(2),
                FilePath = AttachHelper.SetAttachFullPath(Audit.IdAudit, EnumTipoAllegato.Audio)
            };

            // ToggleButtons(false) disables play and save and sets the stop icon; the next lines
            // enable only record again and restore the rec icon, so a fresh recorder starts with
            // recording as the only action.
            ToggleButtons(false);
            Minuti = "00";
            Secondi = "00";
            IsTimerRunning = false;
            IsRecordEnabled = true;

            // Deletes the file last read back from the recorder, so starting a new recording
            // discards the previous clip.
            if (!String.IsNullOrEmpty(PathAudioFile) && File.Exists(PathAudioFile))
            {
                File.Delete(PathAudioFile);
            }
            RecordButtonImage = FunctionsHelper.SetImageString("icon_rec.png");
        }
        /// <summary>
        /// Works as a toggle chosen by IsTimerRunning: the first call starts recording and the
        /// counter, and the next call stops both.
        /// </summary>
        private async Task RecordAudio()
        {
            try
            {
                if (!IsTimerRunning)
                {
                    ToggleButtons(false);
                    seconds = 0;
                    minutes = 0;
                    Minuti = "00";
                    Secondi = "00";
                    IsTimerRunning = true;
                    // Taking a new id makes any older playback or recording counter stop on its
                    // next tick.
                    int timerId = ++counterTimerId;

                    // The timer callback keeps rescheduling while it returns true, so clearing
                    // IsTimerRunning ends the counter on its next tick, and a newer counter ends
                    // this one.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        // A newer timer has started, so this one returns false and is not
                        // scheduled again.
                        if (timerId != counterTimerId)
                        {
                            return false;
                        }
                        seconds++;
                        // Pads one-digit values, so 7 shows as "07" and 42 shows as "42".
                        if (seconds.ToString().Length == 1)
                        {
                            Secondi = String.Format("0{0}", seconds);
                        }
                        else
                        {
                            Secondi = String.Format("{0}", seconds);
                        }
                        // On the sixtieth tick the minute advances and Secondi is set back to "00"
                        // in the same callback, so the display goes from 00:59 to 01:00.
                        if (seconds == 60)
                        {
                            minutes++;
                            seconds = 0;
                            if (minutes.ToString().Length == 1)
                            {
                                Minuti = String.Format("0{0}", minutes);
                            }
                            else
                            {
                                Minuti = String.Format("{0}", minutes);
                            }
                            Secondi = "00";
                        }
                        return IsTimerRunning;
                    });
                    // The outer await returns once recording has begun; record is then re-enabled,
                    // showing the stop icon so the same button can stop the recording, and the
                    // inner task completes only when recording ends.
                    var audioRecordTask = await recorder.StartRecording();
                    IsRecordEnabled = true;
                    await audioRecordTask;
                }
                else
                {
                    // Clearing IsTimerRunning ends the counter on its next tick; the buttons come
                    // back only after the stop call has finished and a further one-second pause
                    // has passed.
                    IsTimerRunning = false;
                    await recorder.StopRecording();
                    await Task.Delay(1000);
                    ToggleButtons(true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Toggles between play and pause based on IsPlaying. If the recorder returns no file path,
        /// nothing happens.
        /// </summary>
        private void PlayAudio()
        {
            try
            {
                if (!IsPlaying)
                {
                    PathAudioFile = recorder.GetAudioFilePath();
                    if (PathAudioFile != null)
                    {
                        // Turning IsEnabled off blocks editing and saving while the clip plays.
                        IsEnabled = false;
                        player.Play(PathAudioFile);
                        IsPlaying = true;
                        seconds = 0;
                        minutes = 0;
                        Minuti = "00";
                        Secondi = "00";
                        // Playback reuses the recording counter fields, so starting playback
                        // resets the display to 00:00 and ends any recording counter still
                        // running.
                        int timerId = ++counterTimerId;

                        Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                        {
                            if (timerId != counterTimerId)
                            {
                                return false;
                            }
                            seconds++;
                            if (seconds.ToString().Length == 1)
                            {
                                Secondi = String.Format("0{0}", seconds);
                            }
                            else
                            {
                                Secondi = String.Format("{0}", seconds);
                            }
                            if (seconds == 60)
                            {
                                minutes++;
                                seconds = 0;
                                if (minutes.ToString().Length == 1)
                                {
                                    Minuti = String.Format("0{0}", minutes);
                                }
                                else
                                {
                                    Minuti = String.Format("{0}", minutes);
                                }
                                Secondi = "00";
                            }
                            // Returning IsPlaying lets a pause or the end of playback stop the
                            // counter; playing again restarts it from 00:00.
                            return IsPlaying;
                        });
                    }
                }
                else
                {
                    // The pause branch stops playback and gives control back to the page.
                    player.Pause();
                    IsPlaying = false;
                    IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Clearing IsPlaying here ends the playback counter on its next tick.
        /// </summary>
        void Player_FinishedPlaying(object sender, EventArgs e)
        {
            ToggleButtons(true);
            IsPlaying = false;
        }
        /// <summary>
        /// Sends OperationStarted and then OperationFinished on both the normal path and the error
        /// path, so listeners always receive the pair; the buttons are also re-enabled on both
        /// paths.
        /// </summary>
        private async Task ExecuteSaveAttachCommand()
        {
            MessagingCenter.Send(this, Messages.OperationStarted.ToString());
            await FunctionsHelper.Log(nameof(ExecuteSaveAttachCommand));
            try
            {
                ToggleButtons(false);
                PathAudioFile = recorder.GetAudioFilePath();
                // A null path means nothing was recorded, so the user gets an alert instead of a
                // save attempt.
                if (PathAudioFile != null)
                {
                    // Only a result above zero counts as saved; then the audit moves to
                    // Lavorazione, the signatures for this answer are updated with false, and the
                    // page is asked to go back. Any other result leaves the page open with no
                    // message.
                    if (await AttachHelper.SaveAttachFile(PathAudioFile, EnumTipoAllegato.Audio,
                        Audit.IdAudit, Domanda.IdRispostaGuid, Dettaglio) > 0)
                    {
                        await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                        await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);
                        MessagingCenter.Send(this, Messages.GoBack.ToString());
                    }
                }
                else
                {
                    await App.ShowAlert(new AlertModel
                    {
                        Title = Resx.AppResources.StringAlertGenericoTitle,
                        Description = Resx.AppResources.StringMessageMissingAudioRecording,
                        OkButton = Resx.AppResources.StringButtonOK
                    });
                }
                MessagingCenter.Send(this, Messages.OperationFinished.ToString());
                ToggleButtons(true);
            }
            catch (Exception ex)
            {
                // Failures are logged with the exception message and are not rethrown, so the
                // command never faults the caller.
                await FunctionsHelper.Log(nameof(ExecuteSaveAttachCommand), ex.Message);
                MessagingCenter.Send(this, Messages.OperationFinished.ToString());
                ToggleButtons(true);
            }
        }

        /// <summary>
        /// Outside a recording this builds a fresh recorder and resets the counters before
        /// starting; during a recording it skips that step, so RecordAudio stops the recorder that
        /// is actually running.
        /// </summary>
        private async Task ExecuteRecordCommand()
        {
            if (!IsTimerRunning) { InitRecorder(); }
            await RecordAudio();
        }

        private void ExecutePlayCommand()
        {
            PlayAudio();
        }
        #endregion

    }
}
