/*
 * Builds a Xamarin.Forms resource dictionary whose entries come from its XAML markup.
 */
using Xamarin.Forms;

namespace AuditManager.Style
{

    public partial class RedTheme : ResourceDictionary
    {
        public RedTheme()
        {
            // Fills this dictionary with the markup's resources when constructed.
            InitializeComponent();
        }
    }
}
