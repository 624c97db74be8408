/*
 * Builds in code the item view for both lists of answer descriptions, resolving the converter and
 * colour by key from the page's resources first, then the application's.
 */
using AuditManager.ViewModels;
using AuditManager.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;
using AuditManager.Models;

namespace AuditManager.Views
{
    public partial class DettaglioCodificatoPage : BasePage
    {
        // Item template of the first list of answer descriptions.
        private DataTemplate RisposteDettaglioTemplate => new DataTemplate(() => BuildRispostaDettaglioView());

        // Item template of the second list of answer descriptions.
        private DataTemplate RisposteDettaglioSecondarieTemplate => new DataTemplate(() => BuildRispostaDettaglioView());

        /// <summary>
        /// Each call returns a new horizontal layout with one label, so every list item gets its
        /// own views; bindings resolve against that item's data.
        /// </summary>
        private View BuildRispostaDettaglioView()
        {
            var layout = new StackLayout
            {
                Margin = new Thickness(5d),
                Padding = new Thickness(5d),
                Orientation = StackOrientation.Horizontal
            };

            var label = new Label();
            // A null result from the lookup casts to a null converter, so IsPlaceholder is then
            // bound unconverted.
            label.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: (IValueConverter)FindStaticResource("BoolToItalic")));
            label.FontSize = 12d;
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.SetBinding(Label.TextProperty, "DescRisposteDettaglioAttributo");
            // Unlike the converter, a missing DarkTextColor throws here, since null cannot unbox
            // to Color.
            label.TextColor = (Color)FindStaticResource("DarkTextColor");
            label.VerticalOptions = LayoutOptions.Center;

            layout.Children.Add(label);
            return layout;
        }

        /// <summary>
        /// For the same key, page resources win over application resources; a key absent from both
        /// gives null instead of an exception.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
