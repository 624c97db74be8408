using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    // Card of a category in CategoriePage's list (a ViewAuditCategorie); its XAML is CategoriaCardView.xaml.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriaCardView : ContentView
    {
        public CategoriaCardView()
        {
            InitializeComponent();
        }
    }
}
