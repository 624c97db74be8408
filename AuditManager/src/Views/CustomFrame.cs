/*
 * A Frame subclass that adds nothing and behaves as a plain Frame.
 */
using Xamarin.Forms;

namespace AuditManager.Views
{
    public class CustomFrame : Frame
    {
        /// <summary>
        /// The base Frame constructor still runs implicitly.
        /// </summary>
        public CustomFrame()
        {
        }
    }
}
