/*
 * Builds, in code, the item view for the cells of listViewAllegati and looks up the colours and
 * converters that view needs. CreateAllegatoItemView assembles a 160x160 card. Inside a bordered
 * frame, a round box, an image and a text label are stacked in the same space, and the item's
 * TipoAllegato decides through converters which of them is visible. A small status dot sits at the
 * top-left and a delete icon at the top-right. Bindings with no source read from the item itself,
 * while the commands, the box colour and the icon visibility read from listViewAllegati's
 * BindingContext. GetTemplateResource supplies every resource key used here.
 */
using System.Linq;

using Xamarin.Forms;

using AuditManager.Models;

using AuditManager.Services;
using AuditManager.Extensions;
using AuditManager.Controls;
using HtmlAgilityPack;
using Plugin.Media.Abstractions;
using AuditManager.ViewModels;
using Plugin.Media;
using Xamarin.Essentials;
using FFImageLoading.Forms;

namespace AuditManager.Views
{
    public partial class DettaglioPage : BasePage
    {
        /// <summary>
        /// Returns a new, independent view tree on each call. Every resource key it uses must exist
        /// in the page or application resources: a missing key yields null, and unboxing null to
        /// Color throws a NullReferenceException.
        /// </summary>
        private View CreateAllegatoItemView()
        {
            var root = new AbsoluteLayout
            {
                HeightRequest = 160,
                WidthRequest = 160
            };

            var cardFrame = new Frame
            {
                Padding = new Thickness(5),
                BackgroundColor = (Color)GetTemplateResource("WhiteColor"),
                BorderColor = (Color)GetTemplateResource("FirstMainColor"),
                CornerRadius = 10f
            };
            // Proportional bounds (0, 0, 1, 1) with the All flag make the frame fill the whole
            // 160x160 root.
            AbsoluteLayout.SetLayoutBounds(cardFrame, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(cardFrame, AbsoluteLayoutFlags.All);

            var content = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var openTap = new TapGestureRecognizer();
            // The command is bound through listViewAllegati so that it reaches the list's context
            // rather than the item, while the parameter on the next line still comes from the
            // item.
            openTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenAttachCommand", source: listViewAllegati));
            openTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("IdAllegatoGuid"));
            content.GestureRecognizers.Add(openTap);

            var mappaBox = new BoxView
            {
                CornerRadius = new CornerRadius(60),
                HeightRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 120
            };
            // The box, the image and the label all use full proportional bounds, so they overlap
            // exactly. Their separate IsVisible converters select which one shows.
            AbsoluteLayout.SetLayoutBounds(mappaBox, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mappaBox, AbsoluteLayoutFlags.All);
            mappaBox.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BindingContext.ColoreStato", source: listViewAllegati));
            mappaBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("TipoAllegato", converter: (IValueConverter)GetTemplateResource("StringEnumAllegatoMappaToBoolean")));
            content.Children.Add(mappaBox);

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
            // Uses the inverted converter, unlike the label below, which uses the plain
            // StringEnumAllegatoEvidenzaToBoolean.
            immagine.SetBinding(VisualElement.IsVisibleProperty, new Binding("TipoAllegato", converter: (IValueConverter)GetTemplateResource("StringInvertEnumAllegatoEvidenzaToBoolean")));
            immagine.SetBinding(CachedImage.SourceProperty, new Binding("Immagine"));
            content.Children.Add(immagine);

            var testo = new Label
            {
                Margin = new Thickness(20),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = (Color)GetTemplateResource("DarkTextColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            AbsoluteLayout.SetLayoutBounds(testo, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(testo, AbsoluteLayoutFlags.All);
            testo.SetBinding(VisualElement.IsVisibleProperty, new Binding("TipoAllegato", converter: (IValueConverter)GetTemplateResource("StringEnumAllegatoEvidenzaToBoolean")));
            testo.SetBinding(Label.TextProperty, new Binding("TestoAllegato"));
            content.Children.Add(testo);

            cardFrame.Content = content;
            root.Children.Add(cardFrame);

            var statoFrame = new Frame
            {
                Margin = new Thickness(10),
                Padding = new Thickness(0),
                CornerRadius = 5f,
                HasShadow = false,
                HeightRequest = 10,
                HorizontalOptions = LayoutOptions.Start,
                MinimumHeightRequest = 10,
                MinimumWidthRequest = 10,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 10
            };
            // PositionProportional makes only x and y proportional, while the size stays absolute.
            // At (0, 0), the 30x30 box sits at the top-left corner of the root.
            AbsoluteLayout.SetLayoutBounds(statoFrame, new Rectangle(0, 0, 30, 30));
            AbsoluteLayout.SetLayoutFlags(statoFrame, AbsoluteLayoutFlags.PositionProportional);
            statoFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColoreStatoNcCreazione"));
            // Visibility depends on PKID through the IntToBool converter, and the dot's colour
            // comes from the item's ColoreStatoNcCreazione.
            statoFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("PKID", converter: (IValueConverter)GetTemplateResource("IntToBool")));
            root.Children.Add(statoFrame);

            var eliminaIcon = new CachedImage
            {
                Margin = new Thickness(5),
                HeightRequest = 20,
                WidthRequest = 20
            };
            // A proportional x of 1 aligns the icon's right edge with the root's right edge. With
            // y at 0, this places the 30x30 box at the top-right corner, mirroring the status dot.
            AbsoluteLayout.SetLayoutBounds(eliminaIcon, new Rectangle(1, 0, 30, 30));
            AbsoluteLayout.SetLayoutFlags(eliminaIcon, AbsoluteLayoutFlags.PositionProportional);
            // Enabled state comes from the item, but visibility comes from the list's context, so
            // the icon can be shown yet disabled for a single item.
            eliminaIcon.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
            eliminaIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsEnabled", source: listViewAllegati));

            // On any platform other than iOS, Android or UWP, the name stays null and no source is
            // assigned, so the icon has no image.
            string eliminaIconFile = null;
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.Android:
                    eliminaIconFile = "icon_azzera_small_dark.png";
                    break;
                case Device.UWP:
                    // On UWP, the file name is given with its Images folder prefix.
                    eliminaIconFile = "Images/icon_azzera_small_dark.png";
                    break;
            }
            if (eliminaIconFile != null)
                eliminaIcon.Source = ImageSource.FromFile(eliminaIconFile);

            var deleteTap = new TapGestureRecognizer();
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteAttachCommand", source: listViewAllegati));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("IdAllegatoGuid"));
            eliminaIcon.GestureRecognizers.Add(deleteTap);
            root.Children.Add(eliminaIcon);

            return root;
        }

        /// <summary>
        /// Searches the page's own Resources first, so a key defined there takes precedence over
        /// the same key in the application resources. Returns null when neither dictionary holds
        /// the key.
        /// </summary>
        private object GetTemplateResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            // The null-conditional guards against Application.Current or its Resources being
            // unset, in which case the lookup falls through to null.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
