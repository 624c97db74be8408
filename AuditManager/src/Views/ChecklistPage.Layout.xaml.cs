/*
 * Builds ChecklistPage's visual tree in code: a header bound to Audit, a multi-select list whose
 * cards come from CreateChecklistItemView, a busy indicator, and a hidden filter menu with a
 * dimming overlay and two panels bound to IsOpenFilters and IsOpenFiltersList. Translate and
 * ImageResource run markup extensions by hand.
 */
using AuditManager.Models;
using AuditManager.ViewModels;
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using AuditManager.Services;
using AuditManager.Extensions;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Helpers;

namespace AuditManager.Views
{    
    public partial class ChecklistPage : BasePage
    {
        private ChecklistPage checklistPage;
        private StackLayout content;
        private SfListView listView;
        /// <summary>
        /// Its two triggers tie IsVisible to IsBusy, showing it only while busy.
        /// </summary>
        private SfBusyIndicator busyindicator;
        private AbsoluteLayout filterMenu;
        private StackLayout stackFilter;
        private StackLayout stackLayoutButtons;
        private SfButton btnFilterStato;
        private StackLayout stackLayoutListFilters;
        private FiltersListView filtersListView;

        public ChecklistPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds in code the tree a XAML file would declare; on tablets the filter panel covers
        /// the right 40% while the overlay dims the left 60%.
        /// </summary>
        private void InitializeComponent()
        {
            checklistPage = this;

            // Page resources
            var frameStyle = new Xamarin.Forms.Style(typeof(Frame));
            frameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(0) });
            frameStyle.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 11f });
            frameStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 22d });
            frameStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 22d });

            var frameLabelStyle = new Xamarin.Forms.Style(typeof(Label));
            frameLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            frameLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 10d });
            frameLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            frameLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = FindResource("WhiteColor") });
            frameLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });

            var cachedImageStyle = new Xamarin.Forms.Style(typeof(CachedImage));
            cachedImageStyle.Setters.Add(new Setter { Property = CachedImage.ErrorPlaceholderProperty, Value = ImageResource("Img_Checklist_Generica.png") });
            cachedImageStyle.Setters.Add(new Setter { Property = CachedImage.LoadingPlaceholderProperty, Value = ImageResource("Img_Checklist_Generica.png") });

            Resources = new ResourceDictionary();
            Resources.Add("FrameStyle", frameStyle);
            Resources.Add("FrameLabelStyle", frameLabelStyle);
            Resources.Add(cachedImageStyle);

            Title = Translate("StringChecklist");
            BackgroundColor = (Color)FindResource("WhiteColor");

            var root = new AbsoluteLayout();

            // Main content
            content = new StackLayout { IsVisible = false };
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);

            var header = new StackLayout
            {
                BackgroundColor = (Color)FindResource("SecondMainColor"),
                Style = (Xamarin.Forms.Style)FindResource("StackLayoutTitleViewStyle")
            };

            var auditImage = new CachedImage
            {
                Style = (Xamarin.Forms.Style)FindResource("ImageTitleViewStyle")
            };
            auditImage.SetBinding(CachedImage.SourceProperty, "Audit.Immagine");
            auditImage.Transformations.Add(new CircleTransformation());
            header.Children.Add(auditImage);

            var headerTexts = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            var subHeaderLabel = new Label
            {
                MaxLines = 1,
                Style = (Xamarin.Forms.Style)FindResource("LabelSubHeaderStyle")
            };
            subHeaderLabel.SetBinding(Label.TextProperty, "Audit.BloccoApp1");
            headerTexts.Children.Add(subHeaderLabel);

            var subHeaderBigLabel = new Label
            {
                MaxLines = 1,
                Style = (Xamarin.Forms.Style)FindResource("LabelSubHeaderBigStyle")
            };
            subHeaderBigLabel.SetBinding(Label.TextProperty, "Audit.BloccoApp4");
            headerTexts.Children.Add(subHeaderBigLabel);

            header.Children.Add(headerTexts);
            content.Children.Add(header);

            listView = new SfListView
            {
                Margin = new Thickness(10, 5),
                AutoFitMode = AutoFitMode.None,
                FocusBorderThickness = new Thickness(0),
                IsVisible = true,
                ItemSize = 200,
                ItemSpacing = new Thickness(3),
                SelectionMode = Syncfusion.ListView.XForms.SelectionMode.Multiple,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listView.SetBinding(SfListView.ItemsSourceProperty, "ListaChecklist");
            listView.SetBinding(SfListView.TapCommandProperty, "NavigateCommand");
            listView.ItemTemplate = new DataTemplate(CreateChecklistItemView);
            content.Children.Add(listView);

            root.Children.Add(content);

            // Busy indicator
            busyindicator = new SfBusyIndicator();
            AbsoluteLayout.SetLayoutBounds(busyindicator, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(busyindicator, AbsoluteLayoutFlags.All);

            var busyTrigger = new Trigger(typeof(SfBusyIndicator)) { Property = SfBusyIndicator.IsBusyProperty, Value = true };
            busyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            busyindicator.Triggers.Add(busyTrigger);

            var notBusyTrigger = new Trigger(typeof(SfBusyIndicator)) { Property = SfBusyIndicator.IsBusyProperty, Value = false };
            notBusyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            busyindicator.Triggers.Add(notBusyTrigger);

            root.Children.Add(busyindicator);

            // Filter menu
            filterMenu = new AbsoluteLayout { IsVisible = false };
            AbsoluteLayout.SetLayoutBounds(filterMenu, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(filterMenu, AbsoluteLayoutFlags.SizeProportional);

            var overlay = new BoxView
            {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.Fill,
                Opacity = 0.3
            };
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
            var overlayTap = new TapGestureRecognizer();
            overlayTap.Tapped += Handle_Tapped;
            overlay.GestureRecognizers.Add(overlayTap);
            AbsoluteLayout.SetLayoutBounds(overlay, Device.Idiom == TargetIdiom.Phone
                ? new Rectangle(0, 0, 1, 0.3)
                : new Rectangle(0, 0, 0.6, 1));
            filterMenu.Children.Add(overlay);

            stackFilter = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = (Color)FindResource("SecondMainColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(stackFilter, AbsoluteLayoutFlags.All);
            stackFilter.SetBinding(VisualElement.IsVisibleProperty, "IsOpenFilters", BindingMode.TwoWay);
            AbsoluteLayout.SetLayoutBounds(stackFilter, Device.Idiom == TargetIdiom.Phone
                ? new Rectangle(0, 1, 1, 0.7)
                : new Rectangle(1, 1, 0.4, 1));

            stackLayoutButtons = new StackLayout
            {
                Margin = new Thickness(20, 0),
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(stackLayoutButtons, new Rectangle(1, 1, 1, 1));

            var filterTitle = new Label
            {
                Margin = new Thickness(0, 20),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = Translate("LabelFilter"),
                TextColor = (Color)FindResource("WhiteColor")
            };
            stackLayoutButtons.Children.Add(filterTitle);

            var filterScroll = new ScrollView { HorizontalOptions = LayoutOptions.FillAndExpand };

            var filterGrid = new Grid();
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55) });

            var statusFilterImage = new CachedImage
            {
                Margin = new Thickness(0, 0, 0, 10),
                Style = (Xamarin.Forms.Style)FindResource("ImageFilterButtonStyle")
            };
            Grid.SetRow(statusFilterImage, 0);
            Grid.SetColumn(statusFilterImage, 0);
            statusFilterImage.SetBinding(VisualElement.IsVisibleProperty, "FiltroStato");
            var hiddenTrigger = new Trigger(typeof(CachedImage)) { Property = VisualElement.IsVisibleProperty, Value = false };
            hiddenTrigger.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 0d });
            statusFilterImage.Triggers.Add(hiddenTrigger);
            var statusFilterTap = new TapGestureRecognizer { CommandParameter = "RS" };
            statusFilterTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleFilterListCommand");
            statusFilterImage.GestureRecognizers.Add(statusFilterTap);
            filterGrid.Children.Add(statusFilterImage);

            btnFilterStato = new SfButton
            {
                Margin = new Thickness(0, 0, 0, 10),
                CommandParameter = Translate("LabelFilterStato"),
                Style = (Xamarin.Forms.Style)FindResource("FilterButton")
            };
            Grid.SetRow(btnFilterStato, 0);
            Grid.SetColumn(btnFilterStato, 1);
            btnFilterStato.SetBinding(SfButton.CommandProperty, "OpenFiltersCommand");
            btnFilterStato.Content = new Label
            {
                Style = (Xamarin.Forms.Style)FindResource("LabelFilterButtonStyle"),
                Text = Translate("LabelFilterStato")
            };
            filterGrid.Children.Add(btnFilterStato);

            filterScroll.Content = filterGrid;
            stackLayoutButtons.Children.Add(filterScroll);
            stackFilter.Children.Add(stackLayoutButtons);

            var resetBar = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = (Color)FindResource("FirstMainColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };

            var resetAll = new StackLayout
            {
                Style = (Xamarin.Forms.Style)FindResource("NewStackLayoutFilterStyle")
            };
            var resetAllTap = new TapGestureRecognizer { CommandParameter = "ALL" };
            resetAllTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleFilterListCommand");
            resetAll.GestureRecognizers.Add(resetAllTap);
            resetAll.Children.Add(new Image
            {
                Style = (Xamarin.Forms.Style)FindResource("NewResetImageFilterStyle")
            });
            resetAll.Children.Add(new Label
            {
                Style = (Xamarin.Forms.Style)FindResource("LabelButtonStyle"),
                Text = Translate("LabelResetAllButton")
            });
            resetBar.Children.Add(resetAll);
            stackFilter.Children.Add(resetBar);

            filterMenu.Children.Add(stackFilter);

            stackLayoutListFilters = new StackLayout
            {
                BackgroundColor = (Color)FindResource("AppBackgroundColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutFlags(stackLayoutListFilters, AbsoluteLayoutFlags.All);
            stackLayoutListFilters.SetBinding(VisualElement.IsVisibleProperty, "IsOpenFiltersList", BindingMode.TwoWay);
            AbsoluteLayout.SetLayoutBounds(stackLayoutListFilters, Device.Idiom == TargetIdiom.Phone
                ? new Rectangle(0, 1, 1, 0.7)
                : new Rectangle(1, 1, 0.4, 1));

            filtersListView = new FiltersListView();
            stackLayoutListFilters.Children.Add(filtersListView);
            filterMenu.Children.Add(stackLayoutListFilters);

            root.Children.Add(filterMenu);

            Content = root;
        }

        private static string Translate(string key)
        {
            // The markup extensions are run by hand with a null service provider, so they must not
            // need XAML context to resolve their value.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static object ImageResource(string source)
        {
            // Returns the extension's value untyped, so it can be used directly as a placeholder
            // setter value.
            return ((IMarkupExtension)new ImageResourceExtension { Source = source }).ProvideValue(null);
        }

       
    }
}
