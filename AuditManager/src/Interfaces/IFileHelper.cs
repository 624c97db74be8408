using System.Threading.Tasks;

namespace AuditManager.Interfaces
{
    public interface IFileHelper
    {
        /// <summary>
        /// Builds the database file path from the file name.
        /// </summary>
        string GetDatabaseFilePath(string filename);
        /// <summary>
        /// Returns the image bytes resized to the given width and height; 0 leaves the size to the
        /// platform helper.
        /// </summary>
        Task<byte[]> ResizeImage(byte[] imageData, float width = 0, float height = 0);
    }
}
