/*
 * Sets up how the ListaAttributi list shows each item: a padded horizontal row holding one small
 * label with the item's description text, set in italics through the BoolToItalic converter when
 * the item's IsPlaceholder value is true. ListaAttributi must already exist when LoadDataTemplate
 * runs.
 */
using AuditManager.Controls;
using AuditManager.Converters;
using AuditManager.Extensions;
using AuditManager.Models;
using AuditManager.Services;
using AuditManager.Shared;
using AuditManager.ViewModels.Dettaglio;
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using PluginPermissions = Plugin.Permissions;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class DettaglioConEvidenzaPage : BasePage
    {
        void LoadDataTemplate()
        {
            // The list calls this factory for each item view it creates, so each row gets its own
            // label whose bindings resolve against that row's item.
            DataTemplate desStrutturaElementoDataTemplate = new DataTemplate(() =>
            {
                // Create views with bindings for displaying each property.
                Label textLabel = new Label();
                // Both resource lookups run each time a row is built, so a missing key fails then,
                // not at page load.
                textLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: (IValueConverter)Application.Current.Resources["BoolToItalic"]));
                textLabel.FontSize = 12;
                textLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                textLabel.SetBinding(Label.TextProperty, "DescRisposteDettaglioAttributo");
                textLabel.TextColor = (Color)Application.Current.Resources["DarkTextColor"];
                textLabel.VerticalOptions = LayoutOptions.Center;

                // Return the assembled layout.
                return new StackLayout
                {
                    Children =
                    {
                        textLabel
                    },
                    Margin = 5,
                    Padding = 5,
                    Orientation = StackOrientation.Horizontal
                };
            });

            this.ListaAttributi.ItemTemplate = desStrutturaElementoDataTemplate;
        }

    }
}
