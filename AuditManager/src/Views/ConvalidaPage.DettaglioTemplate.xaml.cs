/*
 * Builds in code the row template for a list on this page. Each row is a thin separator line above
 * a horizontal strip holding a round colour dot, wrapping HTML text and an attachments icon. Row
 * values come from bindings on each item, and colours and the converter come from
 * GetStaticResource. Tapping the icon runs a command taken from the list view's binding context,
 * with the item's PkidDettaglio as parameter.
 */
using AuditManager.Extensions;
using FFImageLoading.Forms;
using LabelHtml.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class ConvalidaPage : BasePage
	{
		public ConvalidaPage ()
		{
			// InitializeComponent loads the page's XAML resources and named elements, which the
			// row factory later reads through GetStaticResource and FindByName.
			InitializeComponent ();
        }

        private DataTemplate CreateDettaglioTemplate()
        {
            // The lambda runs once for every row the list creates, so each row gets its own
            // controls and bindings, and the resource and "listView" lookups happen then rather
            // than when the template is built.
            return new DataTemplate(() =>
            {
                var contenitore = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var separatore = new BoxView
                {
                    Margin = new Thickness(10, 0),
                    BackgroundColor = (Color)GetStaticResource("LightGrayColor"),
                    HeightRequest = 0.5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                contenitore.Children.Add(separatore);

                var riga = new StackLayout
                {
                    Padding = new Thickness(40, 15, 15, 15),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                // A 12 by 12 frame with corner radius 6, half its side, renders as a filled
                // circle.
                var colore = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    CornerRadius = 6f,
                    HasShadow = false,
                    HeightRequest = 12,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 12
                };
                // Paths such as ColoreDettaglio resolve against the row's item, which becomes each
                // row's BindingContext.
                colore.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColoreDettaglio"));
                riga.Children.Add(colore);

                var testoContenitore = new StackLayout
                {
                    Margin = new Thickness(10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };

                var testo = new HtmlLabel
                {
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsEnabled = false,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                // The text colour is set once from resources rather than bound, so every row uses
                // the same colour.
                testo.SetBinding(Label.TextProperty, new Binding("TestoCompleto"));
                testo.TextColor = (Color)GetStaticResource("DarkTextColor");
                testoContenitore.Children.Add(testo);
                riga.Children.Add(testoContenitore);

                var allegati = new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 20
                };
                // The icon's visibility follows NrAllegatiDettaglio through the IntToBool resource
                // converter.
                allegati.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("NrAllegatiDettaglio", converter: (IValueConverter)GetStaticResource("IntToBool")));
                allegati.Source = GetAllegatiIconSource();

                var tapAllegati = new TapGestureRecognizer();
                // The row's context is the item, so the command path starts from the element named
                // listView and reaches through its BindingContext instead.
                tapAllegati.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ListaAllegatiCommand", source: this.FindByName<object>("listView")));
                tapAllegati.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("PkidDettaglio"));
                allegati.GestureRecognizers.Add(tapAllegati);
                riga.Children.Add(allegati);

                contenitore.Children.Add(riga);
                return contenitore;
            });
        }

        private object GetStaticResource(string key)
        {
            // Page resources are checked first, so a key defined on the page takes precedence over
            // the application-wide entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static ImageSource GetAllegatiIconSource()
        {
            // UWP loads the icon from an Images folder path, while iOS and Android use the bare
            // file name; any other platform gets null and shows no icon.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.Android:
                    return ImageSource.FromFile("icon_allegati_dark.png");
                case Device.UWP:
                    return ImageSource.FromFile("Images/icon_allegati_dark.png");
                default:
                    return null;
            }
        }
    }
}
