/*
 * Bindable model for one signature slot in a validation list. It holds the slot's position, label
 * text, icon, captured image and that image's file path, the audit id and a collection of
 * AuditPersone, and every property setter raises PropertyChanged. The constructor sets white text
 * and wires SaveAttachCommand, leaving OpenSignCommand unset. Running SaveAttachCommand with a
 * stream writes the stream into the attachments folder, points Immagine at the saved file,
 * switches to the filled-signature icon with black text and closes the topmost popup if one is
 * open.
 */
using AuditManager.Helpers;
using AuditManager.Models.Tables;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.Data
{
    public class ConvalidaFirmaItem : INotifyPropertyChanged
    {
        #region Private Fields

        private int posizione;

        private string testo;

        private ImageSource icona;

        private ImageSource immagine;

        private Color coloreTesto;

        private string pathImmagine;

        private int idAudit;

        private ObservableCollection<AuditPersone> firmeAuditPersone;

        #endregion Private Fields

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Properties

        public int Posizione
        {
            get => posizione;
            set
            {
                posizione = value;
                OnPropertyChanged(nameof(Posizione));
            }
        }

        public string Testo
        {
            get => testo;
            set
            {
                testo = value;
                OnPropertyChanged(nameof(Testo));
            }
        }

        public Color ColoreTesto
        {
            get => coloreTesto;
            set
            {
                coloreTesto = value;
                OnPropertyChanged(nameof(ColoreTesto));
            }
        }

        public ImageSource Icona
        {
            get => icona;
            set
            {
                icona = value;
                OnPropertyChanged(nameof(Icona));
            }
        }

        public ImageSource Immagine
        {
            get => immagine;
            set
            {
                immagine = value;
                OnPropertyChanged(nameof(Immagine));
            }
        }

        public string PathImmagine
        {
            get => pathImmagine;
            set
            {
                pathImmagine = value;
                OnPropertyChanged(nameof(PathImmagine));
            }
        }

        public int IdAudit
        {
            get => idAudit;
            set
            {
                idAudit = value;
                OnPropertyChanged(nameof(IdAudit));
            }
        }

        public ObservableCollection<AuditPersone> FirmeAuditPersone
        {
            get => firmeAuditPersone;
            set
            {
                firmeAuditPersone = value;
                OnPropertyChanged(nameof(FirmeAuditPersone));
            }
        }

        public Command<int> OpenSignCommand { get; set; }

        public Command<Stream> SaveAttachCommand { get; set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Text starts white and turns black once a signature has been saved, so the text color
        /// shows whether the slot has been signed.
        /// </summary>
        public ConvalidaFirmaItem()
        {
            ColoreTesto = FunctionsHelper.GetColorFromResource(Constants.ColoreBianco);
            // Command<Stream> hands its command parameter to the save method as the stream to
            // write.
            SaveAttachCommand = new Command<Stream>(async s => await ExecuteSaveAttachCommand(s));
        }

        #endregion Public Constructors

        #region Protected Methods

        protected void OnPropertyChanged(string name)
        {
            // take a copy to prevent thread issues
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// IdAudit and Testo should be set before this runs, because both go into the attachment
        /// file name. Each run overwrites PathImmagine with the new path.
        /// </summary>
        private async Task ExecuteSaveAttachCommand(Stream stream)
        {
            await FunctionsHelper.Log(nameof(ExecuteSaveAttachCommand), string.Empty, true);

            // The file name is built from the audit id, the ConvalidaFirma attachment type and the
            // slot's label text.
            string nomeFile = AttachHelper.SetAttachFileName(IdAudit, EnumTipoAllegato.ConvalidaFirma, Testo);
            PathImmagine = System.IO.Path.Combine(AttachHelper.SetAttachFolder(), nomeFile);
            //Copio il file nella cartella degli allegati
            var newFile = AttachHelper.GetBytesFromStream(stream);
            // WriteAllBytes creates the file or overwrites it, so saving again under the same name
            // replaces the earlier image.
            File.WriteAllBytes(PathImmagine, newFile);
            // On UWP the image is loaded through a Uri built from the full path. Other platforms
            // load it straight from the file path.
            if (Device.RuntimePlatform == Device.UWP)
            {
                Immagine = ImageSource.FromUri(new System.Uri(PathImmagine));
            }
            else
            {
                Immagine = ImageSource.FromFile(PathImmagine);
            }
            // With the image in place, the icon and the text color switch to their signed state.
            Icona = FunctionsHelper.SetImageSource(Constants.ImmagineFirmaPiena);
            ColoreTesto = FunctionsHelper.GetColorFromResource(Constants.ColoreNero);

            // Pops only when a popup stack exists and holds at least one page, and then only the
            // topmost popup is closed.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync();
        }

        #endregion Private Methods
    }
}
