/*
 * Handles the Syncfusion attribute list view's Loaded event by calling
 * ReloadListViewHeightRequest, so the height request is refreshed once the list has loaded.
 */
using Syncfusion.DataSource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class DettaglioCodificatoPage : BasePage
    {
        private void ListViewAttributi_Loaded(object sender, Syncfusion.ListView.XForms.ListViewLoadedEventArgs e)
        {
            ReloadListViewHeightRequest();
        }
    }
}
