/*
 * Builds the row template for a list of answer attributes: each row shows the item's description
 * next to a checkbox bound two-way to its IsSelected, so ticking a box writes back to the item.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class FiltersListView : Grid
    {
        private DataTemplate CreateAnswerAttributeTemplate()
        {
            // The factory runs for each created cell, so no two rows share a label or checkbox.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Style = FindStyle("CheckBoxLabelStyle")
                };
                label.SetBinding(Label.TextProperty, "DescRisposteDettaglioAttributo");

                var checkBox = new SfCheckBox
                {
                    Style = FindStyle("CheckBoxStyle")
                };
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, "IsSelected", BindingMode.TwoWay);

                var stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Adding the label before the checkbox places the text to its left in the
                // horizontal stack.
                stack.Children.Add(label);
                stack.Children.Add(checkBox);

                return new ViewCell { View = stack };
            });
        }
    }
}
