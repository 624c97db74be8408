/*
 * Builds in code the 160×160 cell for one attachment in listViewAllegati. A rounded frame fills
 * the cell and stacks three layers: a round coloured backdrop, a cached image and a caption.
 * Converters on TipoAllegato decide which of these layers show. A small status dot sits top-left
 * and a delete icon sits top-right. Item values bind to the cell's own BindingContext, while
 * commands, ColoreStato and IsEnabled bind through listViewAllegati to its BindingContext. Colours
 * and converters come from TrovaRisorsa, which checks page resources before application resources.
 */
using FFImageLoading.Forms;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
	public partial class DettaglioConEvidenzaPage : BasePage
    {
        #region Template allegati
        /// <summary>
        /// Crea la cella di un allegato della lista allegati.
        /// </summary>
        private View CreaTemplateAllegato()
        {
            // The root is an AbsoluteLayout so the frame, status dot and delete icon can overlap;
            // the 160 size request fixes the cell footprint.
            var radice = new AbsoluteLayout
            {
                HeightRequest = 160,
                WidthRequest = 160
            };

            var cornice = new Frame
            {
                Padding = new Thickness(5),
                BackgroundColor = (Color)TrovaRisorsa("WhiteColor"),
                BorderColor = (Color)TrovaRisorsa("FirstMainColor"),
                CornerRadius = 10
            };
            // Bounds (0,0,1,1) with All flags make the frame fill the whole root proportionally,
            // so it follows the 160×160 size.
            AbsoluteLayout.SetLayoutBounds(cornice, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(cornice, AbsoluteLayoutFlags.All);

            var contenuto = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The tap sits on the inner layout, so a tap on any of the three layers opens the
            // attachment.
            var tapApri = new TapGestureRecognizer();
            // The command comes from listViewAllegati's BindingContext, not the cell's, so every
            // cell calls the same command on the list's context.
            tapApri.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenAttachCommand", source: listViewAllegati));
            // No source is set here, so IdAllegatoGuid is read from the attachment item bound to
            // the cell; this parameter identifies which attachment to open.
            tapApri.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("IdAllegatoGuid"));
            contenuto.GestureRecognizers.Add(tapApri);

            // A 60 corner radius on a 120×120 box draws a full circle behind the content.
            var sfondoMappa = new BoxView
            {
                CornerRadius = new CornerRadius(60),
                HeightRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 120
            };
            AbsoluteLayout.SetLayoutBounds(sfondoMappa, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(sfondoMappa, AbsoluteLayoutFlags.All);
            sfondoMappa.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BindingContext.ColoreStato", source: listViewAllegati));
            // Visibility depends on the converter's result for TipoAllegato; the image and caption
            // use two other converters on the same value.
            sfondoMappa.SetBinding(VisualElement.IsVisibleProperty, new Binding("TipoAllegato", converter: (IValueConverter)TrovaRisorsa("StringEnumAllegatoMappaToBoolean")));
            contenuto.Children.Add(sfondoMappa);

            var immagine = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 120
            };
            AbsoluteLayout.SetLayoutBounds(immagine, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(immagine, AbsoluteLayoutFlags.All);
            immagine.SetBinding(VisualElement.IsVisibleProperty, new Binding("TipoAllegato", converter: (IValueConverter)TrovaRisorsa("StringInvertEnumAllegatoEvidenzaToBoolean")));
            immagine.SetBinding(CachedImage.SourceProperty, new Binding("Immagine"));
            contenuto.Children.Add(immagine);

            var testo = new Label
            {
                Margin = new Thickness(20),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = (Color)TrovaRisorsa("DarkTextColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            AbsoluteLayout.SetLayoutBounds(testo, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(testo, AbsoluteLayoutFlags.All);
            // The caption's 20-unit margin keeps wrapped text inside the frame's rounded corners.
            testo.SetBinding(VisualElement.IsVisibleProperty, new Binding("TipoAllegato", converter: (IValueConverter)TrovaRisorsa("StringEnumAllegatoEvidenzaToBoolean")));
            testo.SetBinding(Label.TextProperty, new Binding("TestoAllegato"));
            contenuto.Children.Add(testo);

            cornice.Content = contenuto;
            radice.Children.Add(cornice);

            var statoCreazione = new Frame
            {
                Margin = new Thickness(10),
                Padding = new Thickness(0),
                CornerRadius = 5,
                HasShadow = false,
                HeightRequest = 10,
                HorizontalOptions = LayoutOptions.Start,
                MinimumHeightRequest = 10,
                MinimumWidthRequest = 10,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 10
            };
            // With PositionProportional, (0,0) places the dot at the top-left corner, while 30×30
            // is an absolute size and is not a fraction.
            AbsoluteLayout.SetLayoutBounds(statoCreazione, new Rectangle(0, 0, 30, 30));
            AbsoluteLayout.SetLayoutFlags(statoCreazione, AbsoluteLayoutFlags.PositionProportional);
            statoCreazione.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColoreStatoNcCreazione"));
            // The dot appears or hides according to the IntToBool converter's result for the
            // item's PKID.
            statoCreazione.SetBinding(VisualElement.IsVisibleProperty, new Binding("PKID", converter: (IValueConverter)TrovaRisorsa("IntToBool")));
            radice.Children.Add(statoCreazione);

            var iconaElimina = new CachedImage
            {
                Margin = new Thickness(5),
                HeightRequest = 20,
                WidthRequest = 20
            };
            // A proportional x of 1 aligns the icon's right edge with the root's right edge, so it
            // sits top-right without knowing the cell width.
            AbsoluteLayout.SetLayoutBounds(iconaElimina, new Rectangle(1, 0, 30, 30));
            AbsoluteLayout.SetLayoutFlags(iconaElimina, AbsoluteLayoutFlags.PositionProportional);
            // Enabled state follows the item's own IsEnabled, while visibility follows the list
            // context's IsEnabled, so both must allow it before the icon can be tapped.
            iconaElimina.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
            iconaElimina.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsEnabled", source: listViewAllegati));

            // iOS and Android get the bare file name, and UWP gets the Images/ folder path. On any
            // other platform no Source is set and the icon shows nothing but stays tappable.
            string iconaAzzera = null;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.Android:
                    iconaAzzera = "icon_azzera_small_dark.png";
                    break;
                case Device.UWP:
                    iconaAzzera = "Images/icon_azzera_small_dark.png";
                    break;
            }
            if (iconaAzzera != null)
                iconaElimina.Source = ImageSource.FromFile(iconaAzzera);

            var tapElimina = new TapGestureRecognizer();
            // Like opening, deletion calls a command on the list's BindingContext and passes the
            // item's IdAllegatoGuid.
            tapElimina.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteAttachCommand", source: listViewAllegati));
            tapElimina.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("IdAllegatoGuid"));
            iconaElimina.GestureRecognizers.Add(tapElimina);
            radice.Children.Add(iconaElimina);

            return radice;
        }

        /// <summary>
        /// Returns a resource by key, preferring the page's own dictionary.
        /// </summary>
        private object TrovaRisorsa(string chiave)
        {
            // Resources is checked for null before lookup, and TryGetValue avoids failing when the
            // page lacks the key.
            if (Resources != null && Resources.TryGetValue(chiave, out object valore))
                return valore;

            // Falls back to application-wide resources, so Application.Current must be set when
            // the template is built.
            return Application.Current.Resources[chiave];
        }
        #endregion
    }
}
