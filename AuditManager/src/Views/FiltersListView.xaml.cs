/*
 * A Grid-based view whose content comes entirely from its XAML markup, loaded once in the
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AuditManager.Models;

namespace AuditManager.Views
{
    [XamlFilePath("Views\\Common\\FiltersListView.xaml")]
    public partial class FiltersListView : Grid
    {
        public FiltersListView()
        {
            try
            {
                // Any failure while loading the markup is rethrown, so constructing the view
                // fails.
                InitializeComponent();
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
    }
}
