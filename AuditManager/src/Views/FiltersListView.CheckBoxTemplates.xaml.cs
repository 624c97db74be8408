/*
 * Builds the row templates for the filter and reason lists of FiltersListView. Both public-facing
 * template methods delegate to one shared factory and differ only in the item property shown as
 * the label text. Each row is a horizontal layout holding a styled label and a Syncfusion check
 * box, wrapped in a ViewCell.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\Common\\FiltersListView.xaml")]
    public partial class FiltersListView : Grid
    {
        private DataTemplate CreateFilterItemTemplate()
        {
            return CreateCheckBoxItemTemplate("Filtro");
        }

        private DataTemplate CreateReasonItemTemplate()
        {
            return CreateCheckBoxItemTemplate("DescMotivazione");
        }

        private DataTemplate CreateCheckBoxItemTemplate(string textPath)
        {
            // The lambda runs once for each cell created, so every row gets its own label and
            // check box.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                var label = new Label
                {
                    Style = FindStyle("CheckBoxLabelStyle")
                };
                // The path resolves against the row's bound item, so textPath picks which of its
                // properties is displayed.
                label.SetBinding(Label.TextProperty, textPath);
                layout.Children.Add(label);

                var checkBox = new SfCheckBox();
                // TwoWay means ticking the box writes back to the item's IsSelected, not just
                // reads it.
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, "IsSelected", BindingMode.TwoWay);
                checkBox.Style = FindStyle("CheckBoxStyle");
                layout.Children.Add(checkBox);

                return new ViewCell
                {
                    View = layout
                };
            });
        }
    }
}
