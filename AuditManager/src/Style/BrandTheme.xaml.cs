/*
 * Code-behind for a build-time-compiled XAML resource dictionary; constructing it loads its
 * resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Style
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandTheme : ResourceDictionary
    {
        public BrandTheme()
        {
            // Populates the dictionary from its XAML; without this call it stays empty.
            InitializeComponent();
        }
    }
}
