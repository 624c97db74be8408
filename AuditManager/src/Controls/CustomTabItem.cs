/*
 * Header of an audit-state tab: the state's icon over its title, the title drawn in TitleColor.
 * GridId is the tab's position and IdStato the audit state (Stati.IdStato) it lists.
 */
using AuditManager.Helpers;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public class CustomTabItem : ContentView
    {
        /// <summary>
        /// A null or empty name clears the picture instead of being passed to
        /// FunctionsHelper.SetImageSource.
        /// </summary>
        public static readonly BindableProperty ImmagineProperty = BindableProperty.Create(nameof(Immagine), typeof(string), typeof(CustomTabItem), null,
            propertyChanged: (b, o, n) => ((CustomTabItem)b).image.Source = string.IsNullOrEmpty((string)n) ? null : FunctionsHelper.SetImageSource((string)n));
        /// <summary>
        /// These callbacks fire only when a value changes, so the defaults (no title,
        /// Color.Default) are never pushed, and the label keeps its own initial state.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomTabItem), null,
            propertyChanged: (b, o, n) => ((CustomTabItem)b).label.Text = (string)n);
        public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(CustomTabItem), Color.Default,
            propertyChanged: (b, o, n) => ((CustomTabItem)b).label.TextColor = (Color)n);
        /// <summary>
        /// GridId and IdStato have no change callback. They only hold values for whoever reads the
        /// tab, and both start at 0.
        /// </summary>
        public static readonly BindableProperty GridIdProperty = BindableProperty.Create(nameof(GridId), typeof(int), typeof(CustomTabItem), 0);
        public static readonly BindableProperty IdStatoProperty = BindableProperty.Create(nameof(IdStato), typeof(int), typeof(CustomTabItem), 0);

        /// <summary>
        /// Created in field initializers, which run before the constructor and before any property
        /// can be set, so the callbacks always find them.
        /// </summary>
        readonly Image image = new Image { HeightRequest = 24, WidthRequest = 24, HorizontalOptions = LayoutOptions.Center };
        readonly Label label = new Label { FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center };

        public string Immagine { get => (string)GetValue(ImmagineProperty); set => SetValue(ImmagineProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
        public int GridId { get => (int)GetValue(GridIdProperty); set => SetValue(GridIdProperty, value); }
        public int IdStato { get => (int)GetValue(IdStatoProperty); set => SetValue(IdStatoProperty, value); }

        /// <summary>
        /// The icon sits above the title with 2 units between them, both centred horizontally.
        /// </summary>
        public CustomTabItem()
        {
            Content = new StackLayout
            {
                Spacing = 2,
                VerticalOptions = LayoutOptions.Center,
                Children = { image, label }
            };
        }
    }
}
