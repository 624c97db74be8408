using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Rg.Plugins.Popup.Pages;

namespace AuditManager.Views
{
    public partial class PopupAddDomandaPage : PopupPage {
        // Content of each item in the list: the item's name, in italics while it is a placeholder
        private View CreateItemTemplateContent() {
            var label = new Label();
            var stackLayout = new StackLayout();
            // Each template instance gets its own name scope, so names inside one generated item
            // don't clash with other items.
            NameScope.SetNameScope(stackLayout, new NameScope());
            
            // Setting basic properties like Margin, Padding, Orientation
            stackLayout.Margin = new Thickness(5);
            stackLayout.Padding = new Thickness(5);
            stackLayout.Orientation = StackOrientation.Vertical;
            
            // Evaluating BoolToItalic resource
            var boolToItalic = (IValueConverter)FindResource("BoolToItalic");
            // The converter receives the item's IsPlaceholder value and must return
            // FontAttributes.
            label.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: boolToItalic));
            
            // Font size
            label.FontSize = 12;
            
            // Horizontal Options
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            
            // Binding Text to Name
            label.SetBinding(Label.TextProperty, new Binding("Name"));
            
            // Evaluating DarkTextColor resource for text color
            var darkTextColor = FindResource("DarkTextColor");
            // The cast requires the resource to hold a Color; any other type throws here.
            label.TextColor = (Color)darkTextColor;
            
            // Vertical Options
            label.VerticalOptions = LayoutOptions.Center;
            
            // Adding the label to the stack layout
            stackLayout.Children.Add(label);
            
            return stackLayout;
        }

        /// <summary>
        /// Page resources are checked first, so a page-level entry overrides an application-level
        /// one with the same key.
        /// </summary>
        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Falls back to the application-wide dictionary when the page has no resources or
            // lacks the key; this indexer throws if the key is missing there too.
            return Application.Current.Resources[key];
        }
    }
}
