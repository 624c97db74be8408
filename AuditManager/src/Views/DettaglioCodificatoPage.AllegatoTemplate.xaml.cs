/*
 * Builds the view for one attachment tile in the attachment list: a fixed 160 by 160 area whose
 * item-level bindings resolve against the attachment item. Commands and some shared state instead
 * bind to the binding context of listViewAllegati. Inside a bordered frame, a coloured circle, a
 * cached image and a text label are stacked on the same area, and converters on TipoAllegato
 * decide which of them are visible. A small status marker sits at the top-left and a remove icon
 * at the top-right. Tapping the tile passes IdAllegatoGuid to the open command, and tapping the
 * icon passes it to the delete command.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace AuditManager.Views
{
    public partial class DettaglioCodificatoPage : BasePage
    {
        /// <summary>
        /// Each call builds a fresh, independent view tree. listViewAllegati must already be
        /// assigned, because its current reference is captured as the source of several bindings.
        /// </summary>
        private View LoadDataTemplate()
        {
            var heigth = 160;
            var width = 160;
            var padding = 5;

            // The fixed size gives the proportional layout bounds used below a known 160 by 160
            // area to resolve against.
            var absoluteLayout = new AbsoluteLayout
            {

                WidthRequest = width,
                HeightRequest = heigth,

            };

            // The open gesture is attached here rather than to the outer layout, so taps on the
            // remove icon and the status marker are not routed to it.
            var absoluteLayoutAll = new AbsoluteLayout
            {

                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,

            };

            var tapOpen = new TapGestureRecognizer();
            // The command comes from the list's binding context, not from the item. The parameter
            // on the next line has no Source, so it resolves against the item.
            tapOpen.SetBinding(TapGestureRecognizer.CommandProperty, new Binding() { Path = "BindingContext.OpenAttachCommand", Source = listViewAllegati });
            tapOpen.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding() { Path = "IdAllegatoGuid" });
            absoluteLayoutAll.GestureRecognizers.Add(tapOpen);

            var boxViewMappa = new BoxView
            {
                CornerRadius = 60,
                HeightRequest = 120,
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // The colour also comes from the list's binding context, so every map tile in the list
            // shares it.
            boxViewMappa.SetBinding(BackgroundColorProperty, new Binding() { Path = "BindingContext.ColoreStato", Source = listViewAllegati });
            boxViewMappa.SetBinding(IsVisibleProperty, new Binding() { Path = "TipoAllegato", Converter = (IValueConverter)Application.Current.Resources["StringEnumAllegatoMappaToBoolean"] });

            absoluteLayoutAll.Children.Add(boxViewMappa);
            // Bounds (0, 0, 1, 1) with AbsoluteLayoutFlags.All fill the inner layout. This is why
            // the circle, image and label overlap, and visibility alone separates them.
            AbsoluteLayout.SetLayoutBounds(boxViewMappa, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(boxViewMappa, AbsoluteLayoutFlags.All);

            var cachedImageAllegato = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 120,
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // This converter key carries Invert, so the image's visibility is driven in the
            // opposite direction from the label's, which uses the non-inverted key.
            cachedImageAllegato.SetBinding(IsVisibleProperty, new Binding() { Path = "TipoAllegato", Converter = (IValueConverter)Application.Current.Resources["StringInvertEnumAllegatoEvidenzaToBoolean"] });
            cachedImageAllegato.SetBinding(CachedImage.SourceProperty, new Binding() { Path = "Immagine" });

            absoluteLayoutAll.Children.Add(cachedImageAllegato);
            AbsoluteLayout.SetLayoutBounds(cachedImageAllegato, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(cachedImageAllegato, AbsoluteLayoutFlags.All);

            var labelTestoAllegato = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = new Thickness(20),
                TextColor = (Color)Application.Current.Resources["DarkTextColor"]

            };

            labelTestoAllegato.SetBinding(IsVisibleProperty, new Binding() { Path = "TipoAllegato", Converter = (IValueConverter)Application.Current.Resources["StringEnumAllegatoEvidenzaToBoolean"] });
            labelTestoAllegato.SetBinding(Label.TextProperty, new Binding() { Path = "TestoAllegato" });

            absoluteLayoutAll.Children.Add(labelTestoAllegato);
            AbsoluteLayout.SetLayoutBounds(labelTestoAllegato, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(labelTestoAllegato, AbsoluteLayoutFlags.All);

            // This frame supplies the border and the white background and fills the whole 160 by
            // 160 outer layout.
            absoluteLayout.Children.Add(new Frame
            {
                Content = absoluteLayoutAll,
                BackgroundColor = (Color)Application.Current.Resources["WhiteColor"],
                BorderColor = (Color)Application.Current.Resources["FirstMainColor"],
                CornerRadius = 10,
                Padding = padding
            }, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);


            Frame frameEvidenza = new Frame
            {
                Margin = 10,
                Padding = 0,
                CornerRadius = 5,
                HasShadow = false,
                HeightRequest = 10,
                WidthRequest = 10,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,

            };

            // Visibility depends on PKID through the IntToBool converter, while the colour is read
            // from the item.
            frameEvidenza.SetBinding(IsVisibleProperty, new Binding() { Path = "PKID", Converter = (IValueConverter)Application.Current.Resources["IntToBool"] });
            frameEvidenza.SetBinding(BackgroundColorProperty, new Binding() { Path = "ColoreStatoNcCreazione" });

            frameEvidenza.MinimumWidthRequest = 10;
            frameEvidenza.MinimumHeightRequest = 10;

            absoluteLayout.Children.Add(frameEvidenza);

            // With PositionProportional, x and y of 0 place the marker at the top-left corner. The
            // width and height of 30 are absolute units, not fractions.
            AbsoluteLayout.SetLayoutBounds(frameEvidenza, new Rectangle(0, 0, 30, 30));
            AbsoluteLayout.SetLayoutFlags(frameEvidenza, AbsoluteLayoutFlags.PositionProportional);


            // UWP needs the Images/ folder prefix, while iOS and Android use the bare file name.
            var sourceRemove = new OnPlatform<FileImageSource>();
            sourceRemove.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "icon_azzera_small_dark.png" });
            sourceRemove.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "icon_azzera_small_dark.png" });
            sourceRemove.Platforms.Add(new On { Platform = new List<string> { "UWP" }, Value = "Images/icon_azzera_small_dark.png" });

            CachedImage cachedImageRemove = new CachedImage
            {
                WidthRequest = 20,
                Margin = 5,
                HeightRequest = 20,

                Source = (FileImageSource)sourceRemove
            };

            // IsEnabled comes from the item, but IsVisible comes from the list's binding context.
            // The icon can therefore be hidden for the whole list while each item still controls
            // whether it is enabled.
            cachedImageRemove.SetBinding(IsEnabledProperty, new Binding() { Path = "IsEnabled" });
            cachedImageRemove.SetBinding(IsVisibleProperty, new Binding() { Path = "BindingContext.IsEnabled", Source = listViewAllegati });
            cachedImageRemove.WidthRequest = 20;

            var tapDelete = new TapGestureRecognizer();
            tapDelete.SetBinding(TapGestureRecognizer.CommandProperty, new Binding() { Path = "BindingContext.DeleteAttachCommand", Source = listViewAllegati });
            tapDelete.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding() { Path = "IdAllegatoGuid" });
            cachedImageRemove.GestureRecognizers.Add(tapDelete);

            absoluteLayout.Children.Add(cachedImageRemove);
            // A proportional x of 1 aligns the icon's right edge with the layout's right edge: x =
            // (160 − 30) × 1 = 130.
            AbsoluteLayout.SetLayoutBounds(cachedImageRemove, new Rectangle(1, 0, 30, 30));
            AbsoluteLayout.SetLayoutFlags(cachedImageRemove, AbsoluteLayoutFlags.PositionProportional);

            // The caller receives the outer 160 by 160 layout, which holds the frame, the marker
            // and the remove icon.
            return absoluteLayout;

        }
    }
}
