/*
 * Resource dictionary whose theme entries come from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Style {
    public partial class AzureTheme : ResourceDictionary {
        public AzureTheme() {
            // Loads the XAML resources; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
