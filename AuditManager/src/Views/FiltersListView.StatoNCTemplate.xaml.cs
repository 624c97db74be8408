/*
 * Builds the row templates for filter lists: one row shows a colour swatch, a label and a
 * checkbox, the other only a label and a checkbox. Both templates fill a horizontal row from
 * CreateRowLayout and look up their styles by key through FindStyle. Each checkbox is bound
 * two-way to the row item's IsSelected.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace AuditManager.Views {
    
    
    public partial class FiltersListView : Grid {
        
        private DataTemplate CreateStatoNCTemplate()
        {
            // The factory lambda runs once per displayed row, so each cell gets its own controls,
            // bound to that row's item.
            return new DataTemplate(() => {
                ViewCell root = new ViewCell();
                StackLayout stackLayout = CreateRowLayout();
                BoxView boxView = new BoxView();
                // The swatch colour is read from the item's ColoreStatoNC.
                boxView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColoreStatoNC"));
                boxView.Style = FindStyle("BoxViewFilterStyle");
                stackLayout.Children.Add(boxView);
                Label label = new Label();
                label.Style = FindStyle("CheckBoxLabelStyle");
                label.SetBinding(Label.TextProperty, new Binding("DescStatoNC"));
                stackLayout.Children.Add(label);
                SfCheckBox sfCheckBox = new SfCheckBox();
                // TwoWay means a tap writes IsSelected back to the item, so the item holds the
                // selection.
                sfCheckBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected", BindingMode.TwoWay));
                sfCheckBox.Style = FindStyle("CheckBoxStyle");
                stackLayout.Children.Add(sfCheckBox);
                root.View = stackLayout;
                return root;
            });
        }
        
        private DataTemplate CreateFilterDetailsTemplate()
        {
            return new DataTemplate(() => {
                ViewCell viewCell = new ViewCell();
                // Same row as the state template, minus the colour swatch.
                StackLayout stackLayout = CreateRowLayout();
                Label label = new Label();
                label.Style = FindStyle("CheckBoxLabelStyle");
                label.SetBinding(Label.TextProperty, new Binding("DescRisposteDettaglioAttributo"));
                stackLayout.Children.Add(label);
                SfCheckBox sfCheckBox = new SfCheckBox();
                sfCheckBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected", BindingMode.TwoWay));
                sfCheckBox.Style = FindStyle("CheckBoxStyle");
                stackLayout.Children.Add(sfCheckBox);
                viewCell.View = stackLayout;
                return viewCell;
            });
        }

        /// <summary>
        /// Returns a new layout per call, since one view cannot sit in two cells.
        /// </summary>
        private static StackLayout CreateRowLayout()
        {
            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }
    }
}
