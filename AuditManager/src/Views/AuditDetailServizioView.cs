using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    // Card of the services tab of AuditDetailPage (an AuditServizi); its XAML is AuditDetailServizioView.xaml.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditDetailServizioView : ContentView
    {
        public AuditDetailServizioView()
        {
            InitializeComponent();
        }
    }
}
