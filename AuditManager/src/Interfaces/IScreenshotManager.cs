/*
 * Captures a view within a given rectangle, or a whole ScrollView, to a file path, returning a
 * string asynchronously.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.Interfaces
{
    public interface IScreenshotManager
    {
        Task<string> CaptureAsync(View view, Rectangle size, string controlName, string pathFolder, string pathFile);

        Task<string> Capture(ScrollView view, string pathFile);
    }
}
