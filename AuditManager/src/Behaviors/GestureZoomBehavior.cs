using Syncfusion.ListView.XForms;

namespace AuditManager.Behaviors
{
    /// <summary>
    /// Zoom behaviour of the filter lists; it adds nothing to the list's own gestures.
    /// </summary>
    public class GestureZoomBehavior : BehaviorBase<SfListView>
    {
    }
}
