/*
 * Lets a scroll view ask for an image export of its content by raising ExportAsImageRequested with
 * the folder, file and object names, then returning whatever FilePath a handler wrote into the
 * same MyEventArgs.
 */
using System;
using Xamarin.Forms;

namespace AuditManager.Controls
{
    /// <summary>
    /// Controllo ScrollView che permette di creare un'immagine del suo contenuto
    /// </summary>
    public class CustomScrollView : ScrollView
    {
        /// <summary>
        /// Evento che viene scatenato quando viene invocato il metodo ExportAsImage
        /// </summary>
        public event EventHandler ExportAsImageRequested;

        public CustomScrollView()
        {

        }

        /// <summary>
        /// Esporta l'oggetto in immagine
        /// </summary>
        public string ExportAsImage(string attachFolder, string fileName, string objectName)
        {
            MyEventArgs args = new MyEventArgs()
            {
                FolderName = attachFolder,
                FileName = fileName,
                ObjectName = objectName
            };

            // Handlers run before the return; with no subscriber FilePath is never set, so the
            // method returns null.
            this.ExportAsImageRequested?.Invoke(this, args);
            return args.FilePath;
        }

    }

    public class MyEventArgs : EventArgs
    {
        public string FileName { get; set; }

        public string FolderName { get; set; }

        public string ObjectName { get; set; }

        public string FilePath { get; set; }
    }
}
