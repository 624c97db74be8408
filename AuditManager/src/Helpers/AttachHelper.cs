/*
 * Manages attachment files under the app data directory. It builds unique file names for each
 * attachment type, copies picked files in, records each file as one or more answer-attachment
 * rows, and shrinks images in place. SaveFileFromFilesystem writes the picked bytes to a generated
 * path and then calls SaveAttachFile. SaveAttachFile inserts the rows, runs the duplication check
 * and, for image types, calls ResizeImage, which puts a resized PNG back under the same path. The
 * class also maps bitmap coordinates to a canvas and writes a measuring device's configuration
 * file.
 */
using AuditManager.Interfaces;
using AuditManager.Models.Tables;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using Plugin.FilePicker.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace AuditManager.Helpers
{
    public class AttachHelper
    {
        /// <summary>
        /// These upper-case extensions are compared with the upper-cased text after the last dot of
        /// a picked file's path, so a spelling not listed, such as JPEG, is not resized.
        /// </summary>
        public static readonly List<string> ImageExtensions = new List<string> { "JPG", "JPE", "BMP", "GIF", "PNG", "TIFF" };

        public static string GetRootPath()
        {
            return FileSystem.AppDataDirectory;
        }

        /// <summary>
        /// Calling this creates the Attach folder when it is missing, so it has that side effect
        /// even if the path is never used.
        /// </summary>
        public static string SetAttachFullPath(int idAudit, EnumTipoAllegato tipoAllegato, string origFileName = "")
        {
            string folder = SetAttachFolder();
            string filename = SetAttachFileName(idAudit, tipoAllegato, origFileName);
            return Path.Combine(folder, filename);
        }


        /// <summary>
        /// Settaggio del percorso di destinazione degli allegati
        /// </summary>
        /// <returns></returns>
        public static string SetAttachFolder()
        {
            string rootPath = GetRootPath();
            string attachFolderPath = Path.Combine(rootPath, "Attach");

            if (!Directory.Exists(attachFolderPath))
                Directory.CreateDirectory(attachFolderPath);

            return attachFolderPath;
        }

        /// <summary>
        /// Uses the same create-on-demand pattern as SetAttachFolder, for a Help folder beside
        /// Attach.
        /// </summary>
        public static string SetHelpFolder()
        {
            string rootPath = GetRootPath();
            string attachFolderPath = Path.Combine(rootPath, "Help");

            if (!Directory.Exists(attachFolderPath))
                Directory.CreateDirectory(attachFolderPath);

            return attachFolderPath;
        }


        /// <summary>
        /// Settaggio del nome del file allegato, a seconda del tipo allegato
        /// </summary>
        /// <param name="tipoAllegato"></param>
        /// <returns></returns>
        public static string SetAttachFileName(int idAudit, EnumTipoAllegato tipoAllegato, string origFileName = "")
        {
            var now = DateTime.Now;

            var filename = string.Empty;
            // The random segment from Path.GetRandomFileName keeps two attachments apart even when
            // they share an audit id and a timestamp. For example, audit 12 produces _12_ followed
            // by the random part and the formatted time.
            var timestamp = $"_{idAudit}_{Path.GetRandomFileName()}_{now.ToString(Constants.DateTimeFormatAttach)}";

            // The original name, extension included, is added after the timestamp; for FileSystem
            // attachments it is the only source of an extension.
            if (!string.IsNullOrEmpty(origFileName))
                timestamp += $"_{origFileName}";
            else
                timestamp += $"{string.Empty}";

            // These are independent checks rather than else-if branches, and a type with no branch
            // returns an empty string.
            if (tipoAllegato == EnumTipoAllegato.Audio)
                filename = $"Audio{timestamp}.wav";

            if (tipoAllegato == EnumTipoAllegato.Video)
                filename = $"Video{timestamp}.mp4";

            if (tipoAllegato == EnumTipoAllegato.Photo)
                filename = $"Photo{timestamp}.png";

            if (tipoAllegato == EnumTipoAllegato.Drawing)
                filename = $"Drawing{timestamp}.png";

            if (tipoAllegato == EnumTipoAllegato.FileSystem)
                filename = $"FS{timestamp}";

            if (tipoAllegato == EnumTipoAllegato.Rollpitch)
                filename = $"Drawing{timestamp}.png";

            if (tipoAllegato == EnumTipoAllegato.Mappa)
                filename = $"Map{timestamp}.png";

            if (tipoAllegato == EnumTipoAllegato.ConvalidaFirma)
                filename = $"Sign{timestamp}.png";

            if (tipoAllegato == EnumTipoAllegato.FirmaCompletamento)
                filename = $"SignComplete{timestamp}.png";

            if (tipoAllegato == EnumTipoAllegato.Rollpitch)
                filename = $"RollPitch{timestamp}.jpg";

            return filename;
        }

        /// <summary>
        /// Salva il file su db
        /// </summary>
        /// <param name="nomeFile"></param>
        /// <param name="tipoAllegato"></param>
        /// <param name="idAudit"></param>
        /// <param name="idRispostaGuid"></param>
        /// <param name="dettagli"></param>
        /// <returns></returns>
        public static async Task<int> SaveAttachFile(string nomeFile, EnumTipoAllegato tipoAllegato, int idAudit, Guid idRispostaGuid, AuditRisposteDettaglio[] dettagli)
        {
            string[] stringSeparators = new string[] { };

            // The separator follows the platform so that the last path segment becomes
            // NomeAllegato; for example, a/b/c.png gives c.png.
            if (Device.RuntimePlatform == "UWP")
            {
                stringSeparators = new string[] { "\\" };
            }
            else
            {
                stringSeparators = new string[] { "/" };
            }
            var tempImg = nomeFile.Split(stringSeparators, System.StringSplitOptions.RemoveEmptyEntries);
            // The extension is the text after the last dot, and it is used only for the FileSystem
            // image check below.
            var extension = nomeFile.Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries).Last();
            int insertedRows = 0;

            // One object is reused for every insert, and PathAllegato holds the full path that
            // ResizeImage later overwrites in place.
            AuditAllegatiRisposta parteAllegatoDaInserire = new AuditAllegatiRisposta
            {
                Attivo = true,
                IdAudit = idAudit,
                IdRispostaGuid = idRispostaGuid,
                NomeAllegato = tempImg.Last(),
                PathAllegato = nomeFile,
                Sincronizzato = false,
                Scaricato = true,
                TipoAllegato = tipoAllegato.ToString()
            };

            // With no details, a single row is inserted for the answer and the duplication helper
            // runs once for it.
            if (dettagli == null || dettagli.Count() == 0)
            {
                insertedRows = await App.Database.InsertAuditAllegatoRisposta(parteAllegatoDaInserire);
                await DuplicazioneHelper.CercaAllegatiDaDuplicare(parteAllegatoDaInserire.IdAudit, parteAllegatoDaInserire.IdAllegatoGuid, parteAllegatoDaInserire.IdRispostaGuid, "INS_ALL");
            }
            else
            {
                // With details, one row is inserted per detail for the same file. IdAllegato is
                // reset to 0 and a new Guid is assigned on each pass, so no insert carries the
                // identifiers left from the previous one. For example, three details give three
                // rows, and insertedRows is the sum of the three results.
                foreach (AuditRisposteDettaglio dettaglio in dettagli)
                {
                    parteAllegatoDaInserire.IdRispostaDettaglio = dettaglio.IdRispostaDettaglio;
                    parteAllegatoDaInserire.IdRispostaDettaglioGuid = dettaglio.IdRispostaDettaglioGuid;
                    parteAllegatoDaInserire.IdStatoNcCreazione = dettaglio.IdStatoNC;
                    parteAllegatoDaInserire.IdAllegato = 0;
                    parteAllegatoDaInserire.IdAllegatoGuid = Guid.NewGuid();
                    insertedRows += await App.Database.InsertAuditAllegatoRisposta(parteAllegatoDaInserire);
                    await DuplicazioneHelper.CercaAllegatiDaDuplicare(parteAllegatoDaInserire.IdAudit, parteAllegatoDaInserire.IdAllegatoGuid, parteAllegatoDaInserire.IdRispostaGuid, "INS_ALL");
                }
            }

            //aggiungo resize in base al percorso di origine allegato se è una foto
            if (tipoAllegato == EnumTipoAllegato.Photo || tipoAllegato == EnumTipoAllegato.Drawing ||
                (tipoAllegato == EnumTipoAllegato.FileSystem && ImageExtensions.Contains(extension.ToUpperInvariant())) || (tipoAllegato == EnumTipoAllegato.ConvalidaFirma || tipoAllegato == EnumTipoAllegato.FirmaCompletamento))
            {
                //ridimensiona a 700 px sul lato più lungo
                await ResizeImage(idAudit, nomeFile);
            }

            // The rows are written before any resize, and ResizeImage keeps the stored path valid
            // by moving the resized file back onto it.
            return insertedRows;
        }

        public static async Task<int> SaveFileFromFilesystem(int idAudit, Guid idRispostaGuid, params AuditRisposteDettaglio[] dettagli)
        {
            try
            {                
                FileData fileData = await Plugin.FilePicker.CrossFilePicker.Current.PickFile();
                // A cancelled pick gives null and returns 0, the same result as a failure.
                if(fileData == null)
                {
                    return 0;
                }
                var tempFileName = fileData.FileName;
                var tempFilePath = fileData.FilePath;
                // The picked file's name is embedded in the generated name, so the stored copy
                // keeps its extension.
                string fileToCopy = AttachHelper.SetAttachFullPath(idAudit, EnumTipoAllegato.FileSystem, tempFileName);

                // The whole file is held in memory through DataArray and is written before any
                // database row exists.
                File.WriteAllBytes(fileToCopy, fileData.DataArray);

                int result = await AttachHelper.SaveAttachFile(fileToCopy, EnumTipoAllegato.FileSystem, idAudit, idRispostaGuid, dettagli);

                return result;
            }
            catch (Exception ex)
            {
                // Any exception, whether from picking, writing, inserting or resizing, is logged
                // and turned into a result of 0.
                await FunctionsHelper.Log("SaveFileFromFilesystem", $"{ex.ToString()}", true);
                return 0;
            }
        }

        public static Byte[] GetBytesFromStream(Stream fileContentStream)
        {
            // Copies from the stream's current position to its end; the caller keeps the stream,
            // and it is not disposed here.
            using (var memoryStream = new MemoryStream())
            {
                fileContentStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <returns>ratio, offsetX, offsetY</returns>
        public static (float, float, float) GetConversionInfo(SKBitmap bitmap, SKCanvasView canvasView)
        {
            // This is a uniform fit: the smaller of the two ratios keeps the bitmap's aspect and
            // fits it wholly inside the canvas, and the leftover space is split evenly to centre
            // it. For example, a 1000x800 canvas with a 500x500 bitmap gives a scale of 1.6, x =
            // (1000 - 800) / 2 = 100 and y = 0.
            if (bitmap != null)
            {
                // Calculate rectangle for displaying bitmap
                float scale = Math.Min((float)canvasView.CanvasSize.Width / bitmap.Width,
                                       (float)canvasView.CanvasSize.Height / bitmap.Height);

                float x = (canvasView.CanvasSize.Width - scale * bitmap.Width) / 2;
                float y = (canvasView.CanvasSize.Height - scale * bitmap.Height) / 2;


                return (scale, x, y);
            }

            // With no bitmap it returns identity values: a scale of 1 and no offset.
            return (1, 0, 0);
        }

        public static (float, float) GetConversionPoint(SKBitmap bitmap, SKCanvasView canvasView)
        {
            // These are separate ratios for each axis, not the uniform fit above, so they differ
            // whenever the aspects differ. For example, a 1000x800 canvas with a 500x500 bitmap
            // gives (2, 1.6).
            if (bitmap != null)
            {
                // Calculate rectangle for displaying bitmap
                float scaleWidth = (float)canvasView.CanvasSize.Width / bitmap.Width;
                float scaleHeight = (float)canvasView.CanvasSize.Height / bitmap.Height;

                return (scaleWidth, scaleHeight);
            }

            // A null bitmap gives (0, 0), unlike the (1, 0, 0) from GetConversionInfo, so
            // multiplying by it collapses points to the origin.
            return (0, 0);
        }

        /// <summary>
        /// Ridimensiona l'immagine
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <returns></returns>
        static async Task ResizeImage(int idAudit, string sourceFilePath)
        {
            // The resized copy goes to a fresh Photo-type name in the same folder, so the source
            // is never overwritten while it is still being read.
            string newFileName = SetAttachFullPath(idAudit, EnumTipoAllegato.Photo);
            byte[] resizedPhoto = new byte[0];

            // On platforms other than UWP, Plugin.ImageEdit decodes and encodes the image; on UWP
            // the raw bytes go to the IFileHelper that DependencyService provides.
            if (Device.RuntimePlatform != Device.UWP)
            {
                using (Stream sourcesImage = File.OpenRead(sourceFilePath))
                {
                    using (var image = await Plugin.ImageEdit.CrossImageEdit.Current.CreateImageAsync(sourcesImage))
                    {
                        // Only images wider or taller than 700 px are scaled, and the longer side
                        // is bounded to 700, with width used on a tie. For example, 1400x1000 is
                        // resized to width 700, and 600x900 to height 700.
                        if (image.Width > 700 || image.Height > 700)
                        {
                            if (image.Width >= image.Height)
                            {
                                resizedPhoto = await Task.Run(() => image.Resize(700, 0).ToPng());
                            }
                            else
                            {
                                resizedPhoto = await Task.Run(() => image.Resize(0, 700).ToPng());
                            }
                        }
                        else
                        {
                            // Smaller images are still re-encoded as PNG, so the file always ends
                            // up holding PNG bytes whatever its extension says.
                            resizedPhoto = await Task.Run(() => image.ToPng());
                        }

                        using (Stream resizedImage = File.OpenWrite(newFileName))
                        {
                            resizedImage.Write(resizedPhoto, 0, resizedPhoto.Length);
                            resizedImage.Flush();
                            resizedImage.Close();
                        }
                    }
                }
            }
            else
            {
                using (Stream sourceFile = File.OpenRead(sourceFilePath))
                {
                    byte[] byteArray;
                    using (var ms = new MemoryStream())
                    {
                        sourceFile.CopyTo(ms);
                        byteArray = ms.ToArray();
                        sourceFile.Flush();
                        sourceFile.Close();
                    }

                    // The UWP helper receives the whole file as bytes, and its sizing rule is not
                    // set here.
                    resizedPhoto = await DependencyService.Get<IFileHelper>().ResizeImage(byteArray);
                    using (Stream resizedImage = File.OpenWrite(newFileName))
                    {
                        resizedImage.Write(resizedPhoto, 0, resizedPhoto.Length);
                        resizedImage.Flush();
                        resizedImage.Close();
                    }
                }
            }

            // Delete and then Move put the resized file onto the original path, so database rows
            // written earlier with that path still point to the image. A failure here is logged
            // and not rethrown.
            try
            {
                File.Delete(sourceFilePath);
                File.Move(newFileName, sourceFilePath);
            }
            catch (Exception ex)
            {
                await FunctionsHelper.Log("ResizeImage", ex.Message, true);
            }
        }

        public static string CreateIniFile(string porta, decimal frequenza, decimal tempo, bool daCalibrare)
        {
            // These are two copies of the same folder path: one used to create files, and one
            // ending in a backslash for the szOutputDir entry.
            string percorsoAppoggio = Path.Combine(AttachHelper.GetRootPath(), Constants.ConfigFolderName);
            string percorsoAppoggioModificato = Path.Combine(AttachHelper.GetRootPath(), Constants.ConfigFolderName);
            percorsoAppoggioModificato += "\\";
            if (!Directory.Exists(percorsoAppoggio))
                Directory.CreateDirectory(percorsoAppoggio);

            //creo il file Ini
            string percorsoFile = Path.Combine(percorsoAppoggio, Constants.ConfigFileName);            

            string percorsoFileBlackBox = Path.Combine(percorsoAppoggio, Constants.ErrorFileName);
            // Any earlier error file in the folder is removed first, and a failed delete is
            // ignored so the configuration is still written.
            try
            {
                if (File.Exists(percorsoFileBlackBox))
                {
                    File.Delete(percorsoFileBlackBox);
                }
            }
            catch (System.Exception)
            {
            }

            decimal valore = frequenza;

            // cRqSampsOnFil is tempo * 1000 / frequenza, where frequenza is also written as
            // cMillisBtwSamps. For example, tempo 10 and frequenza 50 give 10000 / 50 = 200. A
            // frequenza of 0 throws DivideByZeroException, and a quotient that is not whole is
            // rounded to the nearest whole number.
            decimal tempoRichiesto = Math.Round((tempo * 1000) / valore);

            // Writes a single INI [general] section, replacing any existing file; fnCalib is 1 or
            // 0 according to daCalibrare, and the method returns the file's path.
            System.IO.File.WriteAllText(percorsoFile, $"[general]{System.Environment.NewLine}szSerDevNam={porta}{System.Environment.NewLine}cRqSampsOnFil={tempoRichiesto.ToString(CultureInfo.InvariantCulture)}{System.Environment.NewLine}fnCalib={(daCalibrare ? "1" : "0")}{System.Environment.NewLine}cMillisBtwSamps={valore}{System.Environment.NewLine}szOutputDir={percorsoAppoggioModificato}{System.Environment.NewLine}");
            return percorsoFile;
        }

    }

}
