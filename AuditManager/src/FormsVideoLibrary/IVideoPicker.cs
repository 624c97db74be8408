/*
 * Declares an asynchronous way to pick a video file, returned as a string.
 */
using System.Threading.Tasks;

namespace FormsVideoLibrary
{
    public interface IVideoPicker
    {
        Task<string> GetVideoFileAsync();
    }
}
