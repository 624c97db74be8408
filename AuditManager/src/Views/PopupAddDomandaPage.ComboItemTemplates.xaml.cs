/*
 * Builds in code the item templates for the popup's two combo lists: each item is a horizontal
 * stack with one label showing Name, italicised through the BoolToItalic converter when
 * IsPlaceholder holds, with styling looked up first in page, then application resources.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAddDomandaPage : PopupPage
    {
        private DataTemplate CreateFirstComboItemTemplate()
        {
            // The factory runs for each realized item, so items never share a view.
            return new DataTemplate(CreateComboItemView);
        }

        private DataTemplate CreateSecondComboItemTemplate()
        {
            // Same factory as the first template, so both lists render items alike.
            return new DataTemplate(CreateComboItemView);
        }

        private View CreateComboItemView()
        {
            var label = new Label
            {
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)LookupStaticResource("DarkTextColor")
            };
            label.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: (IValueConverter)LookupStaticResource("BoolToItalic")));
            label.SetBinding(Label.TextProperty, "Name");

            var layout = new StackLayout
            {
                Margin = new Thickness(5d),
                Padding = new Thickness(5d),
                Orientation = StackOrientation.Horizontal
            };
            layout.Children.Add(label);
            return layout;
        }

        /// <summary>
        /// A page key shadows an application key of the same name; null comes back when neither has
        /// it.
        /// </summary>
        private object LookupStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
