/*
 * Declares the handler signature for touch actions and the six phases a touch can report, from
 * Entered through Cancelled.
 */
using Xamarin.Forms;

namespace AuditManager.TouchTracking
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }
}
