/*
 * A resource dictionary whose entries come from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AuditManager.Controls;
using FFImageLoading.Forms;

namespace AuditManager.Style
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrayTheme : ResourceDictionary
    {
        public GrayTheme()
        {
            // Loads the XAML-declared entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
