using AuditManager.Model;
using AuditManager.Services;
using AuditManager.Views.GestioneLavoro;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class ListaLavoriPage : BasePage
    {
    }
}
