/*
 * Asynchronously opens the document at a given file path for display.
 */
using System.Threading.Tasks;

namespace AuditManager.Interfaces
{
    public interface IDocumentViewer
    {
        Task ShowDocumentFile(string filepath);
    }
}
