/*
 * Builds the audit list page in code. A phone tab view and a tablet list share a content stack
 * that starts hidden next to a busy indicator, and a filter menu is layered on top. Resource
 * lookups check the page dictionary first and then the app's. Each filter row pairs a reset image,
 * bound to its selection flag, with a button that opens that filter.
 */
using System.Collections.Generic;
using System.Linq;
using AuditManager.Converters;
using AuditManager.Extensions;
using AuditManager.Models;
using AuditManager.Services;
using AuditManager.ViewModels;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Pages;
using SkiaSharp;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class AuditListPage : BasePage
    {
        private AuditListPage auditListPage;
        private SfTabView sfTabView;
        private SfListView listViewTablet;
        /// <summary>
        /// Starts hidden and is shown once an operation finishes.
        /// </summary>
        private StackLayout content;
        private SfBusyIndicator busyindicator;
        private SfButton btnFilterSoggetto;
        private SfButton btnFilterMotivo;
        private SfButton btnFilterTipoAudit;
        private StackLayout stackLayoutButtons;
        private StackLayout stackFilter;
        private StackLayout stackLayoutListFilters;
        private FiltersListView filtersListView;
        /// <summary>
        /// Starts hidden. It holds the overlay, the filter panel and the filter list, and tapping
        /// the overlay hides it again.
        /// </summary>
        private AbsoluteLayout filterMenu;

        /// <summary>
        /// Builds the page in code: both the phone tab view and the tablet list are created, and
        /// the IsVisiblePhone binding shows exactly one of them.
        /// </summary>
        private void InitializeComponent()
        {
            object Resource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var localValue))
                    return localValue;
                Application.Current.Resources.TryGetValue(key, out var appValue);
                return appValue;
            }

            string Translate(string key) =>
                (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);

            Rectangle IdiomBounds(Rectangle tablet, Rectangle phone) =>
                Device.Idiom == TargetIdiom.Phone ? phone : tablet;

            auditListPage = this;

            var headerLabelStyle = new Xamarin.Forms.Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            };
            Resources = new ResourceDictionary
            {
                { "SfItemTappedEventArgsToItemTapped", new SfItemTappedEventArgsToItemTappedConverter() },
                { "DrawerHeaderViewLabel", headerLabelStyle }
            };

            Title = Translate("StringMyAudits");

            // Tabs shown on phones
            double tabHeight;
            if (Device.RuntimePlatform == Device.iOS)
                tabHeight = 60;
            else if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP)
                tabHeight = 64;
            else
                tabHeight = 0;

            sfTabView = new SfTabView
            {
                BackgroundColor = (Color)Resource("AppBackgroundColor"),
                EnableSwiping = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                OverflowMode = OverflowMode.Scroll,
                TabHeaderBackgroundColor = (Color)Resource("ThirdMainColor"),
                TabHeaderPosition = TabHeaderPosition.Top,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VisibleHeaderCount = 4,
                TabHeight = tabHeight,
                OverflowButtonSettings = new OverflowButtonSettings
                {
                    TitleFontColor = (Color)Resource("WhiteColor")
                },
                SelectionIndicatorSettings = new SelectionIndicatorSettings
                {
                    Position = SelectionIndicatorPosition.Bottom,
                    StrokeThickness = 5,
                    Color = (Color)Resource("FourthMainColor")
                }
            };
            sfTabView.SetBinding(VisualElement.IsVisibleProperty, "IsVisiblePhone");

            // List shown on tablets
            listViewTablet = new SfListView
            {
                Margin = new Thickness(0, 20, 0, 0),
                AutoFitMode = AutoFitMode.Height,
                BackgroundColor = (Color)Resource("AppBackgroundColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SelectionBackgroundColor = (Color)Resource("AppBackgroundColor"),
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listViewTablet.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsVisiblePhone", converter: (IValueConverter)Resource("InvertBool")));
            listViewTablet.SetBinding(SfListView.ItemsSourceProperty, "ListaStati");
            listViewTablet.ItemTemplate = new DataTemplate(CreateAuditGroupCell);

            content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { sfTabView, listViewTablet }
            };

            busyindicator = new SfBusyIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            busyindicator.Triggers.Add(new Trigger(typeof(SfBusyIndicator))
            {
                Property = SfBusyIndicator.IsBusyProperty,
                Value = true,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });
            busyindicator.Triggers.Add(new Trigger(typeof(SfBusyIndicator))
            {
                Property = SfBusyIndicator.IsBusyProperty,
                Value = false,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });

            var mainLayout = new StackLayout
            {
                Children = { content, busyindicator }
            };
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.SizeProportional);

            // Filter panel
            var overlay = new BoxView
            {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.Fill,
                Opacity = 0.3
            };
            var overlayTap = new TapGestureRecognizer();
            overlayTap.Tapped += Handle_Tapped;
            overlay.GestureRecognizers.Add(overlayTap);
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlay, IdiomBounds(new Rectangle(0, 0, 0.6, 1), new Rectangle(0, 0, 1, 0.3)));

            var filterHeader = new Label
            {
                Margin = new Thickness(0, 20),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = Translate("LabelFilter"),
                TextColor = (Color)Resource("WhiteColor")
            };

            var filterGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 55 },
                    new RowDefinition { Height = 55 },
                    new RowDefinition { Height = 55 }
                }
            };

            SfButton AddFilterRow(int row, string selectedPath, string resetParameter, string labelKey)
            {
                var resetImage = new CachedImage
                {
                    Margin = new Thickness(0, 0, 10, 10),
                    Style = (Xamarin.Forms.Style)Resource("ImageFilterButtonStyle")
                };
                resetImage.SetBinding(VisualElement.IsVisibleProperty, selectedPath);
                resetImage.Triggers.Add(new Trigger(typeof(CachedImage))
                {
                    Property = VisualElement.IsVisibleProperty,
                    Value = false,
                    Setters = { new Setter { Property = VisualElement.WidthRequestProperty, Value = 0d } }
                });
                var resetTap = new TapGestureRecognizer { CommandParameter = resetParameter };
                resetTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleFilterListCommand");
                resetImage.GestureRecognizers.Add(resetTap);
                filterGrid.Children.Add(resetImage, 0, row);

                var button = new SfButton
                {
                    Margin = new Thickness(0, 0, 0, 10),
                    CommandParameter = Translate(labelKey),
                    Style = (Xamarin.Forms.Style)Resource("FilterButton"),
                    Content = new Label
                    {
                        Style = (Xamarin.Forms.Style)Resource("LabelFilterButtonStyle"),
                        Text = Translate(labelKey)
                    }
                };
                button.SetBinding(SfButton.CommandProperty, "OpenFiltersCommand");
                filterGrid.Children.Add(button, 1, row);
                return button;
            }

            btnFilterSoggetto = AddFilterRow(0, "FiltroSoggettiSelezionati", "RS", "LabelFilterSoggetto");
            btnFilterMotivo = AddFilterRow(1, "FiltroMotivazioniSelezionati", "RM", "LabelFilterMotivo");
            btnFilterTipoAudit = AddFilterRow(2, "FiltroTipiAuditSelezionati", "RT", "LabelFilterTipoAudit");

            stackLayoutButtons = new StackLayout
            {
                Margin = new Thickness(20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    filterHeader,
                    new ScrollView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Content = filterGrid
                    }
                }
            };
            AbsoluteLayout.SetLayoutBounds(stackLayoutButtons, new Rectangle(1, 1, 1, 1));

            var resetAllLayout = new StackLayout
            {
                Style = (Xamarin.Forms.Style)Resource("NewStackLayoutFilterStyle")
            };
            var resetAllTap = new TapGestureRecognizer { CommandParameter = "ALL" };
            resetAllTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleFilterListCommand");
            resetAllLayout.GestureRecognizers.Add(resetAllTap);
            resetAllLayout.Children.Add(new Image { Style = (Xamarin.Forms.Style)Resource("NewResetImageFilterStyle") });
            resetAllLayout.Children.Add(new Label
            {
                Style = (Xamarin.Forms.Style)Resource("LabelButtonStyle"),
                Text = Translate("LabelResetAllButton")
            });

            var resetAllBar = new StackLayout
            {
                BackgroundColor = (Color)Resource("FirstMainColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Children = { resetAllLayout }
            };

            stackFilter = new StackLayout
            {
                BackgroundColor = (Color)Resource("SecondMainColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { stackLayoutButtons, resetAllBar }
            };
            stackFilter.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOpenFilters", BindingMode.TwoWay));
            AbsoluteLayout.SetLayoutFlags(stackFilter, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackFilter, IdiomBounds(new Rectangle(1, 1, 0.4, 1), new Rectangle(0, 1, 1, 0.7)));

            filtersListView = new FiltersListView();

            stackLayoutListFilters = new StackLayout
            {
                BackgroundColor = (Color)Resource("AppBackgroundColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { filtersListView }
            };
            stackLayoutListFilters.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOpenFiltersList", BindingMode.TwoWay));
            AbsoluteLayout.SetLayoutFlags(stackLayoutListFilters, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackLayoutListFilters, IdiomBounds(new Rectangle(1, 1, 0.4, 1), new Rectangle(0, 1, 1, 0.7)));

            filterMenu = new AbsoluteLayout
            {
                IsVisible = false,
                Children = { overlay, stackFilter, stackLayoutListFilters }
            };
            AbsoluteLayout.SetLayoutBounds(filterMenu, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(filterMenu, AbsoluteLayoutFlags.All);

            Content = new AbsoluteLayout
            {
                BackgroundColor = (Color)Resource("AppBackgroundColor"),
                Children = { mainLayout, filterMenu }
            };
        }
    }
}
