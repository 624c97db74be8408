/*
 * Builds the row view for one item: a horizontal stack holding a single label whose text and font
 * style come from bindings on that item.
 */
using System;

using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class DettaglioConEvidenzaPage : BasePage
    {
        /// <summary>
		/// Loads the data template.
		/// </summary>
		/// <returns>The data template.</returns>
		private object LoadDataTemplate()
        {
            // Text color comes from application-wide resources, while the converter below comes
            // from this page's resources; a missing key in either throws when the row is built.
            var label = new Label {
                                FontSize = 12, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, 
                                TextColor = (Color)Application.Current.Resources["DarkTextColor"], 
                            };
            // The item's IsPlaceholder value is passed through the page's BoolToItalic converter
            // to set the label's font attributes.
            label.SetBinding(Label.FontAttributesProperty, new Binding 
                                    { 
                                        Path = "IsPlaceholder", 
                                        Converter = (Resources["BoolToItalic"] as IValueConverter), 
                                    });
            label.SetBinding(Label.TextProperty, new Binding("DescRisposteDettaglioAttributo"));

            // A margin of 5 plus a padding of 5 puts 10 units between the label and the row edge
            // on every side.
            return new StackLayout { Margin = new Thickness(5), Padding = new Thickness(5), Orientation = StackOrientation.Horizontal,
                Children = {
                            label
                            }
            };
        }
    }
}
