using AuditManager.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriePage : BasePage
    {
       
    }
}
