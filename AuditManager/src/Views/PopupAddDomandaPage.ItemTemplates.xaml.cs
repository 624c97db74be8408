/*
 * Builds two code-defined DataTemplates for the popup's item lists, each giving a horizontal
 * StackLayout that holds one label bound to an item's Name and IsPlaceholder. GetStaticResource
 * supplies the text color and converter, checking page resources before application resources.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class PopupAddDomandaPage : PopupPage
    {
        private object GetStaticResource(string key)
        {
            // Resources can be null when the page defines none, so it is checked before lookup and
            // the search falls through to application level.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The ResourceDictionary indexer throws KeyNotFoundException if the key is absent here
            // too.
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateFirstItemTemplate()
        {
            // The factory runs once per realized cell, so each item gets its own label and
            // bindings, and resources are resolved then rather than here.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)GetStaticResource("DarkTextColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                // IsPlaceholder passes through the BoolToItalic converter to set font attributes.
                label.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: (IValueConverter)GetStaticResource("BoolToItalic")));
                label.SetBinding(Label.TextProperty, "Name");

                return new StackLayout
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(5),
                    Orientation = StackOrientation.Horizontal,
                    Children = { label }
                };
            });
        }

        private DataTemplate CreateSecondItemTemplate()
        {
            // Gives the same layout as the first template, only adding the label after
            // construction.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)GetStaticResource("DarkTextColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: (IValueConverter)GetStaticResource("BoolToItalic")));
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var container = new StackLayout
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(5),
                    Orientation = StackOrientation.Horizontal
                };
                container.Children.Add(nameLabel);
                return container;
            });
        }
    }
}
