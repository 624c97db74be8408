/*
 * Restyles the tab headers of the audit detail page so only the selected tab looks active, stores
 * the selected index on Modello, and then starts the data load that matches the selected tab's
 * localized title.
 */
namespace AuditManager.Views
{
    using System;
    using System.Linq;
    using AuditManager.Helpers;
    using AuditManager.Resx;
    using AuditManager.Shared.Constants;
    using AuditManager.Shared.Extensions;
    using AuditManager.ViewModels;
    using Rg.Plugins.Popup.Extensions;
    using Syncfusion.XForms.TabView;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditDetailPage : BasePage
    {
        public AuditDetailPage()
        {
            this.InitializeComponent();
        }

        private async void SfTabView_SelectionChanged(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            CustomTabItem item = this.sfTabView.Items.ElementAt(e.Index).HeaderContent as CustomTabItem;
            // Headers are matched by title against e.Name, so any other tab carrying the same
            // title keeps its current look.
            foreach (var header in this.sfTabView.Items.Where(s => s.Title != e.Name).ToList())
            {
                // Each unselected header has "light" turned into "disabled" in its image name and
                // gets the inactive color.
                string immagine = (header.HeaderContent as CustomTabItem).Immagine;
                (header.HeaderContent as CustomTabItem).Immagine = immagine.ReplaceWithNullControl("light", "disabled");
                (header.HeaderContent as CustomTabItem).TitleColor = FunctionsHelper.GetColorFromResource(Constants.ColoreInactive);
            }

            // The index is stored before any data load starts.
            this.Modello.TabItemSelezionato = e.Index;
            item.Immagine = item.Immagine.ReplaceWithNullControl("disabled", "light");
            item.TitleColor = FunctionsHelper.GetColorFromResource(Constants.ColoreBianco);
            //// Controlli per caricamento dati all'interno delle tab.

            if (item.Title.Equals(AppResources.StringDetailAuditsAllegati) || item.Title.Equals(AppResources.StringDetailAuditsDisegni))
            {
                // Attachments and drawings share one load.
                this.Modello.GetAllegati();
            }

            if (item.Title.Equals(AppResources.StringDetailAuditsPersone))
            {
                this.Modello.GetPersone();
            }

            if (item.Title.Equals(AppResources.StringDetailAuditsServizi))
            {
                this.Modello.GetServizi();
            }

            if (item.Title.Equals(AppResources.StringDetailAuditsIndicatori))
            {
                // Only the indicators load is awaited, so the handler's last step waits for the
                // charts.
                await this.Modello.GetGrafici();
            }
        }
    }
}
