/*
 * Builds, in code, the card for one person entry: a bordered horizontal row with a round cached
 * image on the left and a stack of bound text labels on the right. LoadDataTemplate assembles the
 * whole tree. CreateOptionalLabel adds the labels whose visibility is bound through a converter
 * that FindResource looks up in the application resources. Styles and colours are set as dynamic
 * resources, so they follow later changes to the resource dictionary.
 */
using AuditManager.ViewModels;
using AuditManager.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Essentials;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
using Syncfusion.XForms.Border;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using AuditManager.Services;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;

using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System.Net.Http;
using Shiny;

using AuditManager.Extensions;

namespace AuditManager.Views
{
    public partial class AuditDetailPage : BasePage
    {
        private sealed partial class PersonaTemplate {
            /// <summary>
            /// Returns the root SfBorder typed as object. Each call builds a fresh element tree,
            /// and every binding resolves against the BindingContext the border later receives.
            /// </summary>
            internal object LoadDataTemplate() {
                var border = new SfBorder { Margin = new Thickness(5) };
                border.SetDynamicResource(VisualElement.StyleProperty, "StyleBorder");

                var row = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                var imageFrame = new Frame
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                imageFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondMainColor");

                var image = new CachedImage
                {
                    HeightRequest = 50d,
                    WidthRequest = 50d,
                    VerticalOptions = LayoutOptions.Center
                };
                // The source comes from the "Immagine" property. The circle transformation crops
                // the 50x50 image to a circle with a 1-unit white border.
                image.SetBinding(CachedImage.SourceProperty, "Immagine");
                image.Transformations.Add(new CircleTransformation
                {
                    BorderHexColor = "#FFFFFF",
                    BorderSize = 1d
                });
                imageFrame.Content = image;
                row.Children.Add(imageFrame);

                var details = new StackLayout
                {
                    Margin = new Thickness(5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.Center
                };

                var nameLabel = new Label();
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "StyleLabelItemTitle");
                nameLabel.SetBinding(Label.TextProperty, "NomeCognome");
                details.Children.Add(nameLabel);

                var typeLabel = new Label();
                typeLabel.SetDynamicResource(VisualElement.StyleProperty, "StyleLabelItemSubtitle");
                typeLabel.SetBinding(Label.TextProperty, "TipoPersone");
                details.Children.Add(typeLabel);

                // Each of these three labels shows its property and also gets its IsVisible value
                // from the StringEmptyToBoolean converter applied to that same property.
                details.Children.Add(CreateOptionalLabel("Telefono"));
                details.Children.Add(CreateOptionalLabel("Mail"));
                details.Children.Add(CreateOptionalLabel("Messaggio"));

                row.Children.Add(details);
                border.Content = row;
                return border;
            }

            private static Label CreateOptionalLabel(string path)
            {
                var label = new Label();
                // If the converter key is missing, FindResource returns null, the "as" cast stays
                // null, and the visibility binding runs without a converter.
                label.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(path, converter: FindResource("StringEmptyToBoolean") as IValueConverter));
                label.SetDynamicResource(VisualElement.StyleProperty, "StyleLabelItemSubtitle");
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            private static object FindResource(string key)
            {
                // Checks Application.Current first so the lookup cannot dereference null. A
                // missing key also gives null instead of throwing.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
                    return value;
                return null;
            }
        }
    }
}
