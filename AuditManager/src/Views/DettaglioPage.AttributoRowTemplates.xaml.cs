/*
 * Builds the row templates for attribute answers on the detail page: each template creates a label
 * showing the answer description, styled from page resources, inside a padded horizontal layout.
 */
namespace AuditManager.Views
{
    using Xamarin.Forms;

    public partial class DettaglioPage : BasePage
    {
        #region DataTemplatesSelectors
        /// <summary>
        /// Each read returns a new DataTemplate; text and integer rows share the same factory, so
        /// they render identically.
        /// </summary>
        private DataTemplate TestoDataTemplate => new DataTemplate(LoadDataTemplate);

        private DataTemplate InteroDataTemplate => new DataTemplate(LoadDataTemplate);

        private object LoadDataTemplate()
        {
            var label = new Label
            {
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)this.FindStaticResource("DarkTextColor")
            };
            // Font attributes follow the row's IsPlaceholder value through the BoolToItalic
            // converter resource.
            label.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: (IValueConverter)this.FindStaticResource("BoolToItalic")));
            label.SetBinding(Label.TextProperty, "DescRisposteDettaglioAttributo");

            var layout = new StackLayout
            {
                Margin = new Thickness(5d),
                Padding = new Thickness(5d),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    label
                }
            };

            return layout;
        }
        #endregion
    }
}
