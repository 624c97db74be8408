/*
 * Builds the row template for detail attributes: each row is a single label showing the item's
 * answer description. Its colour and italic converter come from resources, looked up on the page
 * first and then on the application.
 */
using Acr.UserDialogs;
using AuditManager.Controls;
using AuditManager.Models;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Shiny;
using Syncfusion.XForms.RichTextEditor;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class DettaglioConEvidenzaPage : BasePage
    {
        private DataTemplate CreateDettaglioAttributoTemplate()
        {
            // The factory runs once per item, so each row gets its own Label and bindings to that
            // item.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)FindStaticResource("DarkTextColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                // Items with IsPlaceholder true are shown in italics.
                label.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: (IValueConverter)FindStaticResource("BoolToItalic")));
                label.SetBinding(Label.TextProperty, "DescRisposteDettaglioAttributo");

                return new StackLayout
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(5),
                    Orientation = StackOrientation.Horizontal,
                    Children = { label }
                };
            });
        }

        private object FindStaticResource(string key)
        {
            // Only the page's own dictionary is checked before the application's.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
