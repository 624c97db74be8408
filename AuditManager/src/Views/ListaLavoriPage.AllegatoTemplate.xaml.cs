/*
 * Builds in code the cell shown for each attachment in the page's list view, plus a bindable flag
 * that shows or hides that list. CreateAllegatoTemplate wraps CreateAllegatoView in a
 * DataTemplate, which produces a 160x160 absolute layout for each cell. The layout holds a rounded
 * card with an image or a text, a status dot in the top-left corner and a delete icon in the
 * top-right corner. Item bindings read the attachment's own properties, while command and enable
 * bindings go back to the list view's BindingContext. Colors and converters come from GetResource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application;
using System.Linq;
using FFImageLoading.Forms;

namespace AuditManager.Views
{
    public partial class ListaLavoriPage : BasePage
    {
        /// <summary>
        /// The default is true, so the list view stays visible until the property is set to false.
        /// </summary>
        public static readonly BindableProperty ShowSelectionTooggleProperty =
                    BindableProperty.Create(nameof(ShowSelectionTooggle), typeof(bool), typeof(ListaLavoriPage), true, propertyChanged: ShowSelectionTooggleChanged);

        /// <summary>
        /// The bindable is always a ListaLavoriPage because the property is registered for that
        /// type, and the new value is copied straight into listView.IsVisible.
        /// </summary>
        private static void ShowSelectionTooggleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ListaLavoriPage)bindable).listView.IsVisible = (bool)newValue;
        }

        public bool ShowSelectionTooggle
        {
            get { return (bool)GetValue(ShowSelectionTooggleProperty); }
            set { SetValue(ShowSelectionTooggleProperty, value); }
        }

        /// <summary>
        /// The factory form of DataTemplate calls CreateAllegatoView for each cell it builds, so
        /// the cells do not share views.
        /// </summary>
        private DataTemplate CreateAllegatoTemplate()
        {
            return new DataTemplate(CreateAllegatoView);
        }

        private View CreateAllegatoView()
        {
            var layout = new AbsoluteLayout
            {
                HeightRequest = 160d,
                WidthRequest = 160d
            };

            // Card with the attachment image or text
            var openTap = new TapGestureRecognizer();
            // With listView as the source, the path starts at the list's BindingContext, so the
            // command comes from the page-level context and not from the item, while the parameter
            // below is the item's IdAllegatoGuid.
            openTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenAttachCommand", source: listView));
            openTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("IdAllegatoGuid"));

            var image = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 120d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 120d
            };
            // The image uses the inverted converter and the label uses the plain converter on the
            // same TipoAllegato value, so the two paired converters decide which of the two is
            // shown.
            image.SetBinding(VisualElement.IsVisibleProperty, new Binding("TipoAllegato", converter: GetResource<IValueConverter>("StringInvertEnumAllegatoEvidenzaToBoolean")));
            image.SetBinding(CachedImage.SourceProperty, new Binding("Immagine"));

            var text = new Label
            {
                Margin = new Thickness(20d),
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = GetResource<Color>("DarkTextColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            text.SetBinding(VisualElement.IsVisibleProperty, new Binding("TipoAllegato", converter: GetResource<IValueConverter>("StringEnumAllegatoEvidenzaToBoolean")));
            text.SetBinding(Label.TextProperty, new Binding("TestoAllegato"));

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            content.GestureRecognizers.Add(openTap);
            content.Children.Add(image);
            content.Children.Add(text);

            var card = new Frame
            {
                Padding = new Thickness(5d),
                BackgroundColor = GetResource<Color>("WhiteColor"),
                BorderColor = GetResource<Color>("FirstMainColor"),
                CornerRadius = 10f,
                Content = content
            };
            // With AbsoluteLayoutFlags.All every bound is proportional, so (0, 0, 1, 1) makes the
            // card fill the whole 160x160 layout.
            AbsoluteLayout.SetLayoutBounds(card, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(card, AbsoluteLayoutFlags.All);
            layout.Children.Add(card);

            // Status indicator
            var status = new Frame
            {
                Margin = new Thickness(10d),
                Padding = new Thickness(0d),
                CornerRadius = 5f,
                HasShadow = false,
                HeightRequest = 10d,
                HorizontalOptions = LayoutOptions.Start,
                MinimumHeightRequest = 10d,
                MinimumWidthRequest = 10d,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 10d
            };
            // PositionProportional makes x and y proportional, so (0, 0) is the top-left corner,
            // while the 30x30 size is absolute; the 10x10 frame with a 5 corner radius sits inside
            // it as a round dot.
            AbsoluteLayout.SetLayoutBounds(status, new Rectangle(0d, 0d, 30d, 30d));
            AbsoluteLayout.SetLayoutFlags(status, AbsoluteLayoutFlags.PositionProportional);
            status.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColoreStatoNcCreazione"));
            layout.Children.Add(status);

            // Delete button
            var delete = new CachedImage
            {
                Margin = new Thickness(5d),
                HeightRequest = 20d,
                WidthRequest = 20d,
                Source = GetDeleteIconSource()
            };
            // A proportional x of 1 aligns the right edge of the 30x30 box with the layout's right
            // edge, which places the icon in the top-right corner.
            AbsoluteLayout.SetLayoutBounds(delete, new Rectangle(1d, 0d, 30d, 30d));
            AbsoluteLayout.SetLayoutFlags(delete, AbsoluteLayoutFlags.PositionProportional);
            // Enablement and visibility both follow the page context's IsEnabled, so the icon is
            // hidden and cannot be tapped while that value is false.
            delete.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.IsEnabled", source: listView));
            delete.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsEnabled", source: listView));

            var deleteTap = new TapGestureRecognizer();
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteAttachCommand", source: listView));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("IdAllegatoGuid"));
            delete.GestureRecognizers.Add(deleteTap);
            layout.Children.Add(delete);

            return layout;
        }

        /// <summary>
        /// iOS and Android load the file by its bare name, and UWP loads it from the Images folder;
        /// any other platform gets null and shows no icon.
        /// </summary>
        private static ImageSource GetDeleteIconSource()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.Android:
                    return ImageSource.FromFile("icon_azzera_small_dark.png");
                case Device.UWP:
                    return ImageSource.FromFile("Images/icon_azzera_small_dark.png");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Looks in the page's Resources first and then falls back to the application's resources;
        /// a missing key or a value of the wrong type makes the lookup or the cast throw.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
