/*
 * Popup layout whose markup bindings read from the ViewAuditDomandeRisposte object passed to its
 * constructor.
 */
using AuditManager.Data;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class PopupOperazioniPage : SfPopupLayout
    {
        public PopupOperazioniPage(ViewAuditDomandeRisposte parametro)
        {
            InitializeComponent();
            // Bindings without their own source resolve against this object.
            BindingContext = parametro;
        }
    }
}
