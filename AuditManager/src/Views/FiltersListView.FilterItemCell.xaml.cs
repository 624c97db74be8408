/*
 * Builds a list cell that shows a description label beside a checkbox, both bound to the row's
 * item, and styles them with resources looked up by key, first up the element tree and then in the
 * application.
 */
using AuditManager.Shared;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class FiltersListView : Grid
    {
        private ViewCell CreateFilterItemCell()
        {
            var label = new Label
            {
                Style = FindStaticResource("CheckBoxLabelStyle") as Xamarin.Forms.Style
            };
            label.SetBinding(Label.TextProperty, "DescRisposteDettaglioAttributo");

            var checkBox = new SfCheckBox();
            // Two-way binding, so toggling the box writes IsSelected back to the item.
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, "IsSelected", BindingMode.TwoWay);
            // If the key isn't found or isn't a Style, the cast yields null.
            checkBox.Style = FindStaticResource("CheckBoxStyle") as Xamarin.Forms.Style;

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            layout.Children.Add(label);
            layout.Children.Add(checkBox);

            return new ViewCell
            {
                View = layout
            };
        }

        private object FindStaticResource(string key)
        {
            // The nearest ancestor holding the key wins, so local resources override outer ones.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
                    return value;
            }

            object appValue = null;
            // With no current application or no resources, null is returned.
            Application.Current?.Resources?.TryGetValue(key, out appValue);
            return appValue;
        }
    }
}
