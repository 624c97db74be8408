using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    // Row of the attachments tab of AuditDetailPage (an AuditAllegati); its XAML is AuditDetailPage.xaml.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditDetailAllegatoView : ContentView
    {
        public AuditDetailAllegatoView()
        {
            InitializeComponent();
        }
    }
}
