using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    // Chip of a selected filter value on ListaLavoriPage (a ValoriFiltroSelezionati); its XAML is ListaLavoriPage.xaml.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaLavoriFiltroChipView : ContentView
    {
        public ListaLavoriFiltroChipView()
        {
            InitializeComponent();
        }
    }
}
