/*
 * Builds the rows of the filter lists, each a colour box, a description label and a checkbox bound
 * to the row's item. The two public-facing factories differ only in the colour and text property
 * paths they hand to one shared builder. Styles are looked up through this view's ancestors, then
 * the application's resources.
 */
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class FiltersListView : Grid
    {
        private DataTemplate CreateAuditTypeItemTemplate()
        {
            return CreateFilterItemTemplate("Colore", "DesTipoAudit");
        }

        private DataTemplate CreateAnswerValueItemTemplate()
        {
            return CreateFilterItemTemplate("ColoreValoreRisposta", "DescValoreRisposta");
        }

        private DataTemplate CreateFilterItemTemplate(string colorPath, string textPath)
        {
            // The lambda runs for each cell created, so every row gets its own controls, while
            // style lookup still starts from this view.
            return new DataTemplate(() =>
            {
                var colorBox = new BoxView
                {
                    Style = FindStyle("BoxViewFilterStyle")
                };
                colorBox.SetBinding(VisualElement.BackgroundColorProperty, colorPath);

                var descriptionLabel = new Label
                {
                    Style = FindStyle("CheckBoxLabelStyle")
                };
                descriptionLabel.SetBinding(Label.TextProperty, textPath);

                var selectionCheckBox = new SfCheckBox
                {
                    Style = FindStyle("CheckBoxStyle")
                };
                // Two-way, so ticking the box writes back to the item's IsSelected.
                selectionCheckBox.SetBinding(ToggleButton.IsCheckedProperty, "IsSelected", BindingMode.TwoWay);

                var rowLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = { colorBox, descriptionLabel, selectionCheckBox }
                };

                return new ViewCell { View = rowLayout };
            });
        }

        private Xamarin.Forms.Style FindStyle(string key)
        {
            // The nearest ancestor defining the key wins over outer ones and over application
            // resources.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visualElement
                    && visualElement.Resources != null
                    && visualElement.Resources.TryGetValue(key, out object value))
                {
                    // A matching key whose value is not a Style yields null and ends the search.
                    return value as Xamarin.Forms.Style;
                }
            }

            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out object appValue))
            {
                return appValue as Xamarin.Forms.Style;
            }

            // Reached when neither the ancestors nor the application define the key.
            return null;
        }
    }
}
