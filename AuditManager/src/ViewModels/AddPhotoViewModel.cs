/*
 * Adds a photo, gallery image or drawing as an attachment to a question and its details. The
 * constructor copies the context and the mode flags from the navigation parameter. SetNomeFile
 * then picks the target file path for the mode, and SetVisibilities sets editing and the
 * take-photo button. TakePhotoCommand and AddGalleryCommand load a picture into Immagine for
 * preview. SaveAttachCommand takes the final image as a stream, writes it to PathImageFile and
 * registers it; on success it moves the audit to Lavorazione and asks the page whether to add
 * another attachment.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Types;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class AddPhotoViewModel : BaseViewModel
    {
        string pageTitle = string.Empty;
        string pathImageFile = string.Empty;

        /// <summary>
        /// Audit, Categoria and Domanda must be non-null. The mode flags and Audit are set before
        /// SetNomeFile because it reads them. The title gains the parametro title only when at
        /// least one detail is passed.
        /// </summary>
        public AddPhotoViewModel(NavigationParameterModel parametro)
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;
            
            Audit = parametro.Audit;
            Checklist = parametro.Checklist;
            Categoria = parametro.Categoria;
            Domanda = parametro.Domanda;
            Dettaglio = parametro.Dettaglio;
            IsPhoto = parametro.Photo;
            IsDrawing = parametro.Drawing;
            IsGallery = parametro.Gallery;
            PageTitle = Categoria.DescCategoria + " - " + Domanda.Testo;
            if (Dettaglio != null && Dettaglio.Count() > 0)
            {
                PageTitle += " - " + parametro.Titolo;
            }

            SaveAttachCommand = new Command<Stream>(async (s) => await ExecuteSaveAttachCommand(s));
            TakePhotoCommand = new Command(async () => await ExecuteTakePhotoCommand());
            AddGalleryCommand = new Command(async () => await ExecuteAddGalleryCommand());

            SetNomeFile();
            SetVisibilities();
        }

        AuditManager.Models.Tables.Audit audit;
        public AuditManager.Models.Tables.Audit Audit
        {
            get { return audit; }
            set
            {
                audit = value;
                OnPropertyChanged("Audit");
            }
        }

        AuditChecklist checklist;
        public AuditChecklist Checklist
        {
            get { return checklist; }
            set
            {
                checklist = value;
                OnPropertyChanged("Checklist");
            }
        }

        AuditCategorie categoria;
        public AuditCategorie Categoria
        {
            get { return categoria; }
            set
            {
                categoria = value;
                OnPropertyChanged("Categoria");
            }
        }

        AuditDomandeRisposte domanda;
        public AuditDomandeRisposte Domanda
        {
            get { return domanda; }
            set
            {
                domanda = value;
                OnPropertyChanged("Domanda");
            }
        }

        AuditRisposteDettaglio[] dettaglio;
        public AuditRisposteDettaglio[] Dettaglio
        {
            get { return dettaglio; }
            set
            {
                dettaglio = value;
                OnPropertyChanged("Dettaglio");
            }
        }

        /// <summary>
        /// Photo and gallery modes share the Photo attachment type and file path, while drawing
        /// mode uses the Drawing type.
        /// </summary>
        bool isPhoto;
        public bool IsPhoto
		{
            get { return isPhoto; }
            set
			{
                isPhoto = value; 
                OnPropertyChanged("IsPhoto");
            }
        }

        bool isDrawing;
        public bool IsDrawing
        {
            get { return isDrawing; }
            set
            {
                isDrawing = value;
                OnPropertyChanged("IsDrawing");
            }
        }

        bool isGallery;
        public bool IsGallery
        {
            get { return isGallery; }
            set
            {
                isGallery = value;
                OnPropertyChanged("IsGallery");
            }
        }

        public string PageTitle
        {
            get { return pageTitle; }
            set
            {
                pageTitle = value;
                OnPropertyChanged("PageTitle");
            }
        }

        /// <summary>
        /// Preview source only. The delegate opens a new stream from the captured MediaFile each
        /// time the image source is loaded, so that file must stay reachable through the closure.
        /// </summary>
        ImageSource immagine;
        public ImageSource Immagine
        {
            get { return immagine; }
            set
            {
                immagine = value;
                OnPropertyChanged("Immagine");
            }
        }

        public string PathImageFile
        {
            get { return pathImageFile; }
            set
            {
                pathImageFile = value;
                OnPropertyChanged("PathImageFile");
            }
        }

        public Command<Stream> SaveAttachCommand { get; set; }
        public Command AddGalleryCommand { get; set; }

        /// <summary>
        /// Drawing is checked last, so with IsDrawing set together with IsPhoto or IsGallery the
        /// drawing path replaces the photo path. With no flag set, PathImageFile keeps its empty
        /// initial value.
        /// </summary>
        public void SetNomeFile()
        {
            if (IsPhoto || IsGallery)
            {
                PathImageFile = AttachHelper.SetAttachFullPath(Audit.IdAudit, EnumTipoAllegato.Photo);
            }

            if (IsDrawing)
            {
                PathImageFile = AttachHelper.SetAttachFullPath(Audit.IdAudit, EnumTipoAllegato.Drawing);
            }
        }

        /// <summary>
        /// Editing requires the audit state to be below Completato and the category not to be
        /// read-only. All base-class actions are hidden except the take-photo button, which shows
        /// only in photo mode.
        /// </summary>
        public void SetVisibilities()
        {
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
            TakePhotoButtonVisible = IsPhoto;
        }

        /// <summary>
        /// The finally block makes sure OperationFinished follows OperationStarted even if logging,
        /// the file write or the attachment save throws.
        /// </summary>
        private async Task ExecuteSaveAttachCommand(Stream stream)
        {
            MessagingCenter.Send(this, Models.Messages.OperationStarted.ToString());
            try
            {
            await FunctionsHelper.Log("ExecuteSaveAttachCommand", string.Empty);

            // An empty path means no mode was chosen; the method then saves nothing.
            if (!string.IsNullOrEmpty(PathImageFile))
            {
                // The whole stream is read into memory and written to PathImageFile, replacing any
                // existing file at that path, before the attachment is registered.
                byte[] bytes = AttachHelper.GetBytesFromStream(stream);
                System.IO.File.WriteAllBytes(PathImageFile, bytes);
                int insertedRows = 0;
                if (IsPhoto || IsGallery)
				{
                    // Photo and gallery modes both register the file as Photo, with the audit id,
                    // the question's answer GUID and the full detail array. The count from the
                    // last call that runs decides what follows.
                    insertedRows = await AttachHelper.SaveAttachFile(PathImageFile, EnumTipoAllegato.Photo, Audit.IdAudit, Domanda.IdRispostaGuid, Dettaglio);
                }
                if (IsDrawing)
                {
                    insertedRows = await AttachHelper.SaveAttachFile(PathImageFile, EnumTipoAllegato.Drawing, Audit.IdAudit, Domanda.IdRispostaGuid, Dettaglio);
                }

                // Only a positive count moves the audit to Lavorazione, updates the question's
                // signatures with false and raises the prompt. With zero, the page only receives
                // OperationFinished.
                if (insertedRows > 0)
                {
                    await FunctionsHelper.UpdateStatoAudit(Audit, (int)StatoAudit.Lavorazione);
                    await App.Database.UpdateSignaturesAsync(Domanda.IdRispostaGuid, false);
                    // The prompt offers three ways on: another attachment of the same type, one of
                    // another type, or going back. The subscriber to DisplayAlertMessage handles
                    // the choice.
                    ConfirmModel d = new ConfirmModel
                    {
                        Title = AppResources.StringAltroAllegatoTitle,
                        Description = AppResources.StringAltroAllegato,
                        OkButton = AppResources.LabelSi,
                        KoButton = AppResources.LabelNO,
                        Button1 = AppResources.StringAltroAllegatoStessoTipo,
                        Button2 = AppResources.StringAltroAllegatoAltroTipo,
                        Button3 = AppResources.StringAltroAllegatoTornaIndietro
                    };
                    MessagingCenter.Send(this, Models.Messages.DisplayAlertMessage.ToString(), d);
                }
            }
            }
            finally
            {
                MessagingCenter.Send(this, Models.Messages.OperationFinished.ToString());
            }
        }

        /// <summary>
        /// Opens the camera only where photo capture is supported, without saving metadata and with
        /// a custom size setting of 25. A null result leaves the current Immagine unchanged.
        /// </summary>
        private async Task ExecuteTakePhotoCommand()
        {
            await FunctionsHelper.Log("ExecuteTakePhotoCommand", string.Empty);

            MediaFile file = null;
            if (CrossMedia.Current.IsTakePhotoSupported)
            {
                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    SaveMetaData = false,
                    PhotoSize = PhotoSize.Custom,
                    CustomPhotoSize = 25
                });
                if (file != null)
                {
                    Immagine = ImageSource.FromStream(() => { return file.GetStreamWithImageRotatedForExternalStorage(); });
                }
            }
        }

        private async Task ExecuteAddGalleryCommand()
        {
            await FunctionsHelper.Log("ExecuteAddGalleryCommand", string.Empty);

            MediaFile file = null;
            // The picker opens only when picking is reported as supported.
            if (CrossMedia.Current.IsPickPhotoSupported)
            {
                // As with the camera, a null result keeps whatever preview was already shown.
                file = await CrossMedia.Current.PickPhotoAsync();
                if (file != null)
                {
                    Immagine = ImageSource.FromStream(() => { return file.GetStreamWithImageRotatedForExternalStorage(); });
                }
            }
        }
    }
}
