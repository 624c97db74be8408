/*
 * Builds two Xamarin.Forms list-row templates in code and a resource lookup they share. The first
 * shows an item's attribute description, with its font style driven by the item's placeholder flag
 * through a converter. The second shows a small colored dot beside a status text. Both templates
 * find converters and colors through GetStaticResource, which checks the page's resources first
 * and then the application's.
 */
using AuditManager.Models;
using FFImageLoading.Forms;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class DettaglioConEvidenzaPage : BasePage
    {
        #region DataTemplate

        /// <summary>
        /// Each get returns a new DataTemplate, and its factory runs once for every row the list
        /// creates, so no view is shared between rows.
        /// </summary>
        public DataTemplate LoadDataTemplate
        {
            get
            {
                return new DataTemplate(() =>
                {
                    var stackLayout = new StackLayout
                            {
                                Margin = new Thickness(5),
                                Padding = new Thickness(5),
                                Orientation = StackOrientation.Horizontal
                            };

                    var nomeAttributo = new Label();
                    // If "BoolToItalic" is missing, the lookup returns null and the binding runs
                    // with no converter.
                    nomeAttributo.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: (IValueConverter)GetStaticResource("BoolToItalic")));
                    nomeAttributo.FontSize = 12;
                    nomeAttributo.HorizontalOptions = LayoutOptions.FillAndExpand;
                    nomeAttributo.SetBinding(Label.TextProperty, new Binding("DescRisposteDettaglioAttributo"));
                    // "DarkTextColor" must resolve to a Color, because unboxing null throws when a
                    // row is built.
                    nomeAttributo.TextColor = (Color)GetStaticResource("DarkTextColor");
                    nomeAttributo.VerticalOptions = LayoutOptions.Center;

                    stackLayout.Children.Add(nomeAttributo);

                    return stackLayout;
                });
            }
        }

        #endregion
        #region Conformità Template

        public DataTemplate LoadConformitaTemplate
        {
            get
            {
                return new DataTemplate(() =>
                {
                    var stackLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal
                        };

                    // The side is 12 and the corner radius is 6, half the side, so the frame draws
                    // as a circle.
                    var colorFrame = new Frame
                        {
                            Margin = new Thickness(10, 0),
                            Padding = new Thickness(0),
                            CornerRadius = 6f,
                            HeightRequest = 12,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 12
                        };
                    colorFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColoreStatoNC"));

                    var label = new Label
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center
                        };
                    label.SetBinding(Label.TextProperty, new Binding("DescStatoNC"));

                    stackLayout.Children.Add(colorFrame);
                    stackLayout.Children.Add(label);

                    return stackLayout;
                });
            }
        }

        #endregion

        /// <summary>
        /// A key defined on the page shadows the same key at application level; null means neither
        /// has it.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // The null-conditional covers the case where no Application instance is current.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
