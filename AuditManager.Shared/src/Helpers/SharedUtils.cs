using System.IO;
using System.Net;

namespace AuditManager.Shared.Helpers
{
    public static class SharedUtils
    {
        /// <summary>
        /// HTML-entity decoding of a text from the backend; null stays null.
        /// </summary>
        public static string DecodeText(string text)
        {
            return text == null ? null : WebUtility.HtmlDecode(text);
        }

        /// <summary>
        /// Bundled icon for a file, by its extension.
        /// </summary>
        public static string GetFileIcon(string path)
        {
            switch (Path.GetExtension(path ?? string.Empty).ToLowerInvariant())
            {
                case ".pdf":
                    return "icon_pdf_big.png";
                case ".doc":
                case ".docx":
                case ".txt":
                case ".rtf":
                    return "icon_doc_big.png";
                case ".xls":
                case ".xlsx":
                case ".csv":
                    return "icon_xls_big.png";
                case ".jpg":
                case ".jpeg":
                case ".png":
                case ".bmp":
                case ".gif":
                    return "icon_image_big.png";
                case ".mp4":
                case ".mov":
                case ".3gp":
                    return "icon_video_big.png";
                case ".mp3":
                case ".wav":
                case ".m4a":
                    return "icon_audio_big.png";
                default:
                    return "icon_file_big.png";
            }
        }

        /// <summary>
        /// A downloaded image shows itself; anything else shows its icon.
        /// </summary>
        public static string GetFileImage(string path, bool scaricato)
        {
            var icon = GetFileIcon(path);
            return scaricato && icon == "icon_image_big.png" ? path : icon;
        }
    }
}
