/*
 * Item generation of the login form: the generated items are kept as the form makes them; their
 * look is set by DataFormLayoutManagerExt.
 */
using Syncfusion.XForms.DataForm;

namespace AuditManager.Behaviors
{
    public partial class SfDataFormLoginBehavior
    {
        void OnAutoGeneratingDataFormItem(object sender, AutoGeneratingDataFormItemEventArgs e)
        {
        }
    }
}
