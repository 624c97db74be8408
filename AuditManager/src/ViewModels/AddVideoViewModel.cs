/*
 * Records a video for one audit question and stores it as an attachment of that audit. The
 * constructor copies the audit, checklist, category, question and detail rows from the navigation
 * parameter, builds the page title and wires the two commands. Recording computes a target path,
 * clears earlier takes, captures a clip and keeps the path the media plugin wrote it to. Saving
 * moves that clip to the target path, stores it as an attachment, moves the audit into the
 * Lavorazione state, resets the answer's signatures and sends GoBack. The record, play and save
 * flags are switched together around each step so the user cannot start one while another runs.
 */
using AuditManager.Helpers;
using AuditManager.Interfaces;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Models.Views;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using AuditManager.ViewModels;
using AuditManager.Views;
using Microsoft.AppCenter.Analytics;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class AddVideoViewModel : BaseViewModel
    {
        string pageTitle = string.Empty;
        bool isRecordEnabled = true;
        /// <summary>
        /// Target path of the stored attachment, set by SetNomeFile at the start of each recording.
        /// </summary>
        string nameVideoFile;
        /// <summary>
        /// Path of the clip as written by the capture plugin; saving moves it to nameVideoFile.
        /// </summary>
        string finalPathVideoFile;
        AuditManager.Models.Tables.Audit audit;
        AuditManager.Models.Tables.AuditChecklist checklist;
        AuditManager.Models.Tables.AuditCategorie categoria;
        AuditManager.Models.Tables.AuditDomandeRisposte domanda;
        AuditManager.Models.Tables.AuditRisposteDettaglio[] dettaglio;
        bool isPlayEnabled;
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
        public AuditManager.Models.Tables.AuditCategorie Categoria
        {
            get => categoria;
            set
            {
                categoria = value;
                OnPropertyChanged("Categoria");
            }
        }
        public AuditManager.Models.Tables.AuditDomandeRisposte Domanda
        {
            get => domanda;
            set
            {
                domanda = value;
                OnPropertyChanged("Domanda");
            }
        }
        public AuditManager.Models.Tables.AuditRisposteDettaglio[] Dettaglio
        {
            get => dettaglio;
            set
            {
                dettaglio = value;
                OnPropertyChanged("Dettaglio");
            }
        }
        public string PageTitle
        {
            get => pageTitle;
            set
            {
                pageTitle = value;
                OnPropertyChanged("PageTitle");
            }
        }
        public bool IsPlayEnabled
        {
            get => isPlayEnabled;
            set
            {
                isPlayEnabled = value;
                OnPropertyChanged("IsPlayEnabled");
            }
        }
        public bool IsRecordEnabled
        {
            get => isRecordEnabled;
            set
            {
                isRecordEnabled = value;
                OnPropertyChanged("IsRecordEnabled");
            }
        }
        public string NameVideoFile
        {
            get => nameVideoFile;
            set
            {
                nameVideoFile = value;
                OnPropertyChanged("NameVideoFile");
            }
        }
        public string FinalPathVideoFile
        {
            get => finalPathVideoFile;
            set
            {
                finalPathVideoFile = value;
                OnPropertyChanged("FinalPathVideoFile");
            }
        }
        public Xamarin.Forms.Command SaveAttachCommand { get; set; }
        public Xamarin.Forms.Command RecordCommand { get; set; }
        public AddVideoViewModel(AuditManager.Models.NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;
            IsEnabled = false;

            Audit = parametro.Audit;
            Checklist = parametro.Checklist;
            Categoria = parametro.Categoria;
            Domanda = parametro.Domanda;
            Dettaglio = parametro.Dettaglio;

            // Categoria and Domanda must be non-null here. With category "Safety" and question
            // "Exits" the title is "Safety - Exits", and a non-empty Dettaglio appends " - " and
            // the parameter's Titolo.
            PageTitle = Categoria.DescCategoria + " - " + Domanda.Testo;

            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                PageTitle += " - " + parametro.Titolo;
            }

            SaveAttachCommand = new Xamarin.Forms.Command(async () => await ExecuteSaveAttachCommand());
            RecordCommand = new Xamarin.Forms.Command(async () => await ExecuteRecordCommand());

            // SetVisibilities sets IsEnabled from the audit state, but it is forced back to false
            // below so saving stays off until a take has been recorded.
            SetVisibilities();
            IsRecordEnabled = true;
            IsPlayEnabled = false;
            IsEnabled = false;
        }

        public void SetVisibilities()
        {
            // Saving is possible only while the audit is below Completato and the category is not
            // read-only; every inherited toolbar and attach option is then hidden on this page.
            IsEnabled = Audit.IdStato < (int)StatoAudit.Completato && !Categoria.Readonly;
            AllegatoPrincipaleVisible = false;
            AddAuditVisible = false;
            SearchVisible = false;
            FilterVisible = false;
            AddDomandaVisible = false;
            RispostaMultiplaVisible = false;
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
            CompletaVisible = false;
            TakePhotoButtonVisible = false;
        }

        public void SetNomeFile()
        {
            // Recomputed on every recording, with an empty third argument, as the video attachment
            // path for this audit.
            NameVideoFile = AttachHelper.SetAttachFullPath(Audit.IdAudit, EnumTipoAllegato.Video, "");
        }

        private void DisableButtons()
        {
            IsRecordEnabled = false;
            IsPlayEnabled = false;
            IsEnabled = false;
        }

        private void EnableButtons()
        {
            IsRecordEnabled = true;
            IsPlayEnabled = true;
            // Uses the same rule as SetVisibilities, so a completed audit or read-only category
            // keeps saving off even after a successful take.
            IsEnabled = Audit.IdStato < (int)StatoAudit.Completato && !Categoria.Readonly;
        }

        private void DeleteFile(string file)
        {
            // A missing file is skipped without error, so callers can pass paths of takes that
            // were never written.
            if (File.Exists(file)) {File.Delete(file);}
        }

        async System.Threading.Tasks.Task ExecuteSaveAttachCommand()
        {
           // OperationStarted is sent on every call, while OperationFinished below is sent only
           // inside the non-empty name branch.
           MessagingCenter.Send(this,  Models.Messages.OperationStarted.ToString());
            await FunctionsHelper.Log("ExecuteSaveAttachCommand");

            DisableButtons();

            if(!string.IsNullOrEmpty(NameVideoFile))
            {
                // File.Move fails if the destination exists; ExecuteRecordCommand deletes any file
                // at NameVideoFile before capturing, so a repeat take does not collide here.
                if (File.Exists(FinalPathVideoFile)) {File.Move(FinalPathVideoFile, NameVideoFile);}
                DeleteFile(FinalPathVideoFile);

                // A result of zero or less leaves the audit state and signatures untouched and
                // keeps the user on this page. With no take on disk (capture cancelled) nothing is
                // stored.
                int res = File.Exists(NameVideoFile) ? await AttachHelper.SaveAttachFile(NameVideoFile, EnumTipoAllegato.Video, Audit.IdAudit,Domanda.IdRispostaGuid, Dettaglio) : 0;

                if (res > 0)
                {
                    // On a stored attachment the audit moves to Lavorazione and the answer's
                    // signatures are updated with false before the page is asked to close.
                    await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                    await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);
                    MessagingCenter.Send(this, Models.Messages.GoBack.ToString());
                }
                
                MessagingCenter.Send(this,  Models.Messages.OperationFinished.ToString());
            }
            // Runs on every path, including after GoBack, which also turns play back on even when
            // nothing was saved.
            EnableButtons();
        }

     


        async System.Threading.Tasks.Task ExecuteRecordCommand()
        {
            // The plugin must be initialised before its camera and video-support flags are read.
            await CrossMedia.Current.Initialize();
            SetNomeFile();
            // Recording is attempted only if a camera exists and video capture is reported as
            // supported; otherwise the command does nothing.
            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakeVideoSupported)
            {
                DisableButtons();
                // Earlier takes are removed first, so a new recording replaces the old one and the
                // later move into NameVideoFile finds no existing file.
                if(!string.IsNullOrEmpty(NameVideoFile)) {DeleteFile(NameVideoFile);}
                if(!string.IsNullOrEmpty(FinalPathVideoFile)) {DeleteFile(FinalPathVideoFile);}

                // The full target path is passed as the clip name, with an "Attach" directory and
                // low quality; the plugin's actual output path is read back from the result.
                var file = await CrossMedia.Current.TakeVideoAsync(new Plugin.Media.Abstractions.StoreVideoOptions
                {
                    Name = NameVideoFile,
                    Directory = "Attach",
                    Quality = VideoQuality.Low,
                });
                // A cancelled capture returns null; only recording is re-enabled, so play and save
                // stay disabled until a new take finishes.
                if (file == null)
                {
                    IsRecordEnabled = true;
                    return;
                }
                // Only the path is kept; disposing the media result releases its handle, and the
                // clip on disk is moved or deleted later by the save command.
                FinalPathVideoFile = file.Path;
                file.Dispose();
                // A finished take turns on record, play and, if the audit state and category allow
                // it, save.
                EnableButtons();
            }
        }
    }
}
