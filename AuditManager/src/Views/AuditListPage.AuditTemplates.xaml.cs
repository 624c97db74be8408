/*
 * Creates the audit list's item views as two AuditViewTabletMode variants that differ only in
 * whether IsSelectedVisibleProperty is set, each with its own name scope.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AuditManager.Views
{
    public partial class AuditListPage : BasePage
    {
        private static object LoadAuditTemplate()
        {
            var temp = new AuditViewTabletMode();
            // A new NameScope per created view keeps its named elements apart from those of other
            // instances.
            NameScope.SetNameScope(temp, new NameScope());
            temp.SetValue(AuditViewTabletMode.IsSelectedVisibleProperty, false);

            return temp;
        }

        private static object LoadSelectedAuditTemplate()
        {
            var temp = new AuditViewTabletMode();
            NameScope.SetNameScope(temp, new NameScope());
            // This true value is the only difference from LoadAuditTemplate.
            temp.SetValue(AuditViewTabletMode.IsSelectedVisibleProperty, true);

            return temp;
        }
    }
}
