/*
 * Backs a XAML-compiled resource dictionary; constructing it loads the resources declared in its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Style
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrangeTheme : ResourceDictionary
    {
        public OrangeTheme()
        {
            InitializeComponent();
        }
    }
}
