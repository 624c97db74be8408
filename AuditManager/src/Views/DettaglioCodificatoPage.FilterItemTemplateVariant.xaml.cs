/*
 * Builds the per-item template that a list of filterable values renders with. Each item becomes a
 * bordered two-column grid: the value text on the left and a filter icon on the right. The item's
 * IsSelected drives both text and background colour through converters from application resources.
 * Its Codificato value decides whether the whole cell is enabled.
 */
using AuditManager.Models;
using AuditManager.Services;
using System.Collections.Generic;
using Syncfusion.SfDataForm.XForms;
using AuditManager.Static_Class;
using AuditManager.ViewModels;
using AuditManager.Extensions;
using AuditManager.Controls;
using static AuditManager.ViewModels.DettaglioCodificatoViewModel;
using AuditManager.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static AuditManager.ViewModels.WorkPage1ViewModel;
using Xamarin.Essentials;
using Syncfusion.XForms.Border;
using FFImageLoading.Forms;

namespace AuditManager.Views
{
    public partial class DettaglioCodificatoPage : BasePage
    {
        /// <summary>
        /// Only sets DataTemplate, so it has to run before any control that reads that property
        /// renders its items.
        /// </summary>
        void LoadDataTemplate()
        {
            // The factory runs once per rendered item, so every item gets its own label, image and
            // border, and the bindings resolve against that item's BindingContext.
            DataTemplate = new DataTemplate(() =>
            {
                //valore
                var label = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelListaStyle"],
                };
                // The resource indexer throws if "LabelListaStyle" is missing, so a missing key
                // fails at item creation rather than at load time.
                label.SetBinding(Label.TextProperty, new Binding("TestoVisualizzato", BindingMode.Default));
                // The converter maps the item's IsSelected flag to a text colour, so selected and
                // unselected rows differ in text colour.
                label.SetBinding(Label.TextColorProperty, new Binding("IsSelected", BindingMode.Default,
                    (IValueConverter)Application.Current.Resources["SelectionBoolToTextColor"]));

                //button
                var image = new CachedImage()
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 15,
                    WidthRequest = 15,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Source = new OnPlatform<FileImageSource>
                    {
                        Platforms =
                        {
                            new On { Platform = new List<string> { Device.iOS }, Value = "icon_filter_active_button_light.png" },
                            new On { Platform = new List<string> { Device.Android }, Value = "icon_filter_active_button_light.png" },
                            new On { Platform = new List<string> { Device.UWP }, Value = "Images/icon_filter_active_button_light.png" }
                        }
                    },
                    Margin = new OnIdiom<Thickness>
                    {
                        Default = new Thickness(0, 10), // everything else
                        Phone = new Thickness(0, 10, 10, 10), // Phone
                    },

                };
                // The label sets no column and so stays in column 0, the star-sized one, which
                // takes the width left after the auto-sized icon column.
                Grid.SetColumn(image, 1);

                // The icon's margin is (0,10,10,10) on phones and (0,10) on other idioms, so only
                // phones get extra space on its right.
                var border = new SfBorder()
                {
                    BorderColor = ((Color)Application.Current.Resources["FirstMainColor"]),
                    Triggers =
                    {
                        new Trigger(typeof(SfBorder))
                         {
                             Property = VisualElement.IsEnabledProperty,
                             Value = "False",
                             Setters =
                             {
                                 new Setter { Property = SfBorder.BackgroundColorProperty, Value = Application.Current.Resources["InactiveTextColor"] },
                                 new Setter { Property = SfBorder.BorderColorProperty, Value = Application.Current.Resources["InactiveTextColor"] }
                             }
                         }
                    },
                    Content = new Grid()
                    {
                        Margin = new Thickness(5),
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        ColumnDefinitions = {

                            new ColumnDefinition{Width = new GridLength(1,GridUnitType.Star)},//val
                            new ColumnDefinition{Width = new GridLength(1,GridUnitType.Auto)},//button
                        },
                        Children =
                        {
                            //valore
                            label,

                            //button
                            image
                        }
                    }
                };
                // The background follows IsSelected through a second converter, matching the text
                // colour set on the label.
                border.SetBinding(SfBorder.BackgroundColorProperty, new Binding("IsSelected", BindingMode.Default,
                    (IValueConverter)Application.Current.Resources["SelectionBoolToBackgroundColor"]));
                // The border is disabled, together with its content, when Codificato is false.
                border.SetBinding(VisualElement.IsEnabledProperty, new Binding("Codificato", BindingMode.Default));

                // The border is the template's root view, and it holds the grid.
                return border;

            });
        }
    }
}
