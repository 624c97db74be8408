/*
 * Builds a blue colour theme as a Xamarin.Forms resource dictionary entirely in code. The
 * constructor registers colour and image-source entries first. It then assembles CachedImage
 * styles whose source is chosen by platform and device idiom, and finally control styles that
 * extend base styles and override one colour each. Later entries read earlier ones back through
 * the indexer, so the order of Add calls matters: a colour or image key must be added before any
 * style that reads it. Base styles are fetched through FindResource, which searches this
 * dictionary and then the application's resources, so those bases must be reachable when the theme
 * is constructed.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms.Internals;
using FFImageLoading.Forms;
using AuditManager.Controls;
using Syncfusion.SfPicker.XForms;
using Syncfusion.SfBusyIndicator.XForms;

namespace AuditManager.Style
{
    // Style alone would name this namespace.
    using Style = Xamarin.Forms.Style;

    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class BlueTheme : ResourceDictionary
    {
        /// <summary>
        /// Each key is added once; ResourceDictionary.Add throws on a key that is already present,
        /// so a second entry under an existing name would make construction fail.
        /// </summary>
        public BlueTheme()
        {
            #region Color

            // Colours use Color(r, g, b, a) with each channel between 0 and 1, where an alpha of 1
            // is fully opaque.
            Add("TabInactiveTextColor", new Color(0.796078443527222, 0.796078443527222, 0.796078443527222, 1));

            Add("FirstMainColor", new Color(0.176470592617988, 0.278431385755539, 0.482352942228317, 1));
            Add("SecondMainColor", new Color(0.207843139767647, 0.368627458810806, 0.694117665290833, 1));
            // Same red, green and blue as SecondMainColor with an alpha well below 1, so the track
            // shows as a translucent tint of that colour.
            Add("ProgressBarTrackColor", new Color(0.207843139767647, 0.368627458810806, 0.694117665290833, 0.266666680574417));
            Add("ThirdMainColor", new Color(0.152941182255745, 0.380392163991928, 0.847058832645416, 1));
            Add("FourthMainColor", new Color(0.615686297416687, 0.764705896377563, 0.219607844948769, 1));

            Add("FifthMainColor", new Color(0.890196084976196, 0.890196084976196, 0.890196084976196, 1));

            // Same channels as FirstMainColor but with alpha under 1, so whatever lies behind
            // shows through slightly. LoginButtonColor below repeats FourthMainColor exactly.
            Add("LoginMainColor", new Color(0.176470592617988, 0.278431385755539, 0.482352942228317, 0.901960790157318));
            Add("LoginButtonColor", new Color(0.615686297416687, 0.764705896377563, 0.219607844948769, 1));

            #endregion

            #region Image

            #region Theme

            // Each image has two keys: the bare file name for Android and iOS, and an Images/ path
            // for UWP. The style setters below choose between the pair.
            Add("HamburgerIcon", (FileImageSource)"icon_menu_light.png");
            Add("HamburgerIconUwp", (FileImageSource)"Images/icon_menu_light.png");

            Add("LoginBackgroundImagePhone", (FileImageSource)"sfondo_mobile_selrilix.png");
            Add("LoginBackgroundImagePhoneUwp", (FileImageSource)"Images/sfondo_mobile_selrilix.png");

            Add("LoginBackgroundImageTablet", (FileImageSource)"sfondo_tablet_selrilix.png");
            Add("LoginBackgroundImageTabletUwp", (FileImageSource)"Images/sfondo_tablet_selrilix.png");

            // Phone and tablet keys name the same file here, so the idiom switch in LogoImage
            // yields the same picture on both.
            Add("LogoImagePhone", (FileImageSource)"logo_AM_login.png");
            Add("LogoImagePhoneUwp", (FileImageSource)"Images/logo_AM_login.png");

            Add("LogoImageTablet", (FileImageSource)"logo_AM_login.png");
            Add("LogoImageTabletUwp", (FileImageSource)"Images/logo_AM_login.png");

            Add("LogoFocusImagePhone", (FileImageSource)"logo_focus_dark.png");
            Add("LogoFocusImagePhoneUwp", (FileImageSource)"Images/logo_focus_dark.png");

            Add("LogoFocusImageTablet", (FileImageSource)"logo_focus_dark.png");
            Add("LogoFocusImageTabletUwp", (FileImageSource)"Images/logo_focus_dark.png");

            // The focus logo fills its bounds with AspectFill, and its Source is resolved first by
            // platform and then by idiom.
            Style CachedImageStyleFocus = new Style(typeof(CachedImage));
            Setter logoFocusS = new Setter();
            logoFocusS.Property = CachedImage.AspectProperty;
            logoFocusS.Value = Aspect.AspectFill;
            CachedImageStyleFocus.Setters.Add(logoFocusS);

            Setter logoFocusA = new Setter();
            logoFocusA.Property = CachedImage.SourceProperty;
            // OnPlatform picks the On entry whose Platform list contains the running platform's
            // name, and OnIdiom then picks by device idiom, with Desktop reusing the tablet image.
            // Example: a UWP tablet resolves to LogoFocusImageTabletUwp, and an Android phone to
            // LogoFocusImagePhone.
            logoFocusA.Value = new OnPlatform<FileImageSource>
            {
                Platforms =
            {
                new On
                {
                    // These this[...] lookups run now, during construction, so the image keys
                    // above must already be added or this initializer fails.
                    Platform = new List<string> { "UWP" },
                    Value = new OnIdiom<FileImageSource> { Phone = (FileImageSource)this["LogoFocusImagePhoneUwp"],  Tablet = (FileImageSource)this["LogoFocusImageTabletUwp"], Desktop = (FileImageSource)this["LogoFocusImageTabletUwp"] },
                },
                new On
                {
                     Platform = new List<string> { "Android", "iOS" },
                     Value = new OnIdiom<FileImageSource> { Phone = (FileImageSource)this["LogoFocusImagePhone"],  Tablet = (FileImageSource)this["LogoFocusImageTablet"], Desktop = (FileImageSource)this["LogoFocusImageTablet"] },
                },
            },
            };
            CachedImageStyleFocus.Setters.Add(logoFocusA);

            Add("LogoFocusImage", CachedImageStyleFocus);
            #endregion

            #region Cliente
            // Unlike the other logo styles, the client logo varies only by platform, not by idiom.
            // It gives its paths as plain strings, which convert implicitly to FileImageSource.
            Style CachedImageStyle = new Style(typeof(CachedImage));
            Setter aspectClientS = new Setter();
            aspectClientS.Property = CachedImage.AspectProperty;
            aspectClientS.Value = Aspect.AspectFill;
            CachedImageStyle.Setters.Add(aspectClientS);

            Setter logoClienteSetter = new Setter();
            logoClienteSetter.Property = CachedImage.SourceProperty;
            logoClienteSetter.Value = new OnPlatform<FileImageSource>
            {
                Platforms =
            {
                new On
                {
                    Platform = new List<string> { "UWP" },
                    Value = "Images\\logo_selrilix.png"
                },
                new On
                {
                     Platform = new List<string> { "Android", "iOS" },
                     Value = "logo_selrilix.png"
                },
            },
            };
            CachedImageStyle.Setters.Add(logoClienteSetter);
            Add("LogoClienteImage", CachedImageStyle);
            #endregion

            #region Core
            // The core logo and login background styles also set DownsampleToViewSize, so
            // FFImageLoading decodes the file at the view's size rather than at full resolution.
            // The focus and client logo styles leave that setting off.
            Style CachedImageStyles = new Style(typeof(CachedImage));
            Setter downsampleS = new Setter();
            downsampleS.Property = CachedImage.DownsampleToViewSizeProperty;
            downsampleS.Value = true;
            CachedImageStyles.Setters.Add(downsampleS);

            Setter aspectS = new Setter();
            aspectS.Property = CachedImage.AspectProperty;
            aspectS.Value = Aspect.AspectFill;
            CachedImageStyles.Setters.Add(aspectS);

            Setter logoS = new Setter();
            logoS.Property = CachedImage.SourceProperty;
            logoS.Value = new OnPlatform<FileImageSource>
            {
                Platforms =
            {
                new On
                {
                    Platform = new List<string> { "UWP" },
                    Value = new OnIdiom<FileImageSource> { Phone = (FileImageSource)this["LogoImagePhoneUwp"], Tablet = (FileImageSource)this["LogoImageTabletUwp"], Desktop = (FileImageSource)this["LogoImageTabletUwp"] },
                },
                new On
                {
                     Platform = new List<string> { "Android", "iOS" },
                     Value = new OnIdiom<FileImageSource> { Phone = (FileImageSource)this["LogoImagePhone"], Tablet = (FileImageSource)this["LogoImageTablet"], Desktop = (FileImageSource)this["LogoImageTablet"] },
                },
            },
            };
            CachedImageStyles.Setters.Add(logoS);

            Add("LogoImage", CachedImageStyles);
            #endregion

            #region Login
            // Same three setters as LogoImage with the login background keys swapped in. For
            // example, an iOS tablet resolves to LoginBackgroundImageTablet.
            Style loginBackgroundStyle = new Style(typeof(CachedImage));
            Setter downsampleSe = new Setter();
            downsampleSe.Property = CachedImage.DownsampleToViewSizeProperty;
            downsampleSe.Value = true;
            loginBackgroundStyle.Setters.Add(downsampleSe);

            Setter aspectSe = new Setter();
            aspectSe.Property = CachedImage.AspectProperty;
            aspectSe.Value = Aspect.AspectFill;
            loginBackgroundStyle.Setters.Add(aspectSe);

            Setter loginBackgroundS = new Setter();
            loginBackgroundS.Property = CachedImage.SourceProperty;
            loginBackgroundS.Value = new OnPlatform<FileImageSource>
            {
                Platforms =
            {
                new On
                {
                    Platform = new List<string> { "UWP" },
                    Value = new OnIdiom<FileImageSource> { Phone = (FileImageSource)this["LoginBackgroundImagePhoneUwp"], Tablet = (FileImageSource)this["LoginBackgroundImageTabletUwp"], Desktop = (FileImageSource)this["LoginBackgroundImageTabletUwp"] },
                },
                new On
                {
                     Platform = new List<string> { "Android", "iOS" },
                     Value = new OnIdiom<FileImageSource> { Phone = (FileImageSource)this["LoginBackgroundImagePhone"], Tablet = (FileImageSource)this["LoginBackgroundImageTablet"], Desktop = (FileImageSource)this["LoginBackgroundImageTablet"] },
                },
            },
            };
            loginBackgroundStyle.Setters.Add(loginBackgroundS);

            Add("LoginBackgroundImage", loginBackgroundStyle);
            #endregion
            #endregion

            #region Stack Layout

            // Each control style below takes its other properties from a base through BasedOn and
            // adds one colour setter. A setter in the derived style wins over the same property in
            // its base, so only the colour is overridden.
            Style headerStackLayout = new Style(typeof(StackLayout))
            {
                BasedOn = (Style)FindResource("StackLayoutHeaderBase")
            };
            Setter backHeaderSetter = new Setter();
            backHeaderSetter.Property = VisualElement.BackgroundColorProperty;
            // The stored value is the Color object read from this dictionary, not a dynamic
            // reference, so replacing FirstMainColor after construction does not change this
            // style.
            backHeaderSetter.Value = this["FirstMainColor"];

            headerStackLayout.Setters.Add(backHeaderSetter);

            Add("StackLayoutHeader", headerStackLayout);


            #endregion
            #region ImageButton

            // The header image button uses the same FirstMainColor as the header layout, so
            // buttons placed in the header blend into its background.
            Style HeaderImageStyle = new Style(typeof(ImageButton))
            {
                BasedOn = (Style)FindResource("HeaderImageButtonStyleBase")
            };
            Setter backImageSetter = new Setter();
            backImageSetter.Property = ImageButton.BackgroundColorProperty;
            backImageSetter.Value = this["FirstMainColor"];

            HeaderImageStyle.Setters.Add(backImageSetter);

            Add("HeaderImageButtonStyle", HeaderImageStyle);

            #endregion

            #region SfButton

            Style filterButtonStyle = new Style(typeof(SfButton))
            {
                BasedOn = (Style)FindResource("FilterButtonBase")
            };
            Setter backButtonSetter = new Setter();
            backButtonSetter.Property = SfButton.BackgroundColorProperty;
            backButtonSetter.Value = this["FirstMainColor"];

            filterButtonStyle.Setters.Add(backButtonSetter);

            Add("FilterButton", filterButtonStyle);

            #endregion

            #region ComboBox

            Style comboBoxDetailStyle = new Style(typeof(SfComboBox))
            {
                BasedOn = (Style)FindResource("ComboBoxDetailStyleBase")
            };
            Setter selectedComboBoxSetter = new Setter();
            selectedComboBoxSetter.Property = SfComboBox.SelectedDropDownItemColorProperty;
            // The combo box highlights its selected drop-down item with SecondMainColor rather
            // than the FirstMainColor used by the header and filter styles.
            selectedComboBoxSetter.Value = this["SecondMainColor"];

            comboBoxDetailStyle.Setters.Add(selectedComboBoxSetter);

            Add("ComboBoxDetailStyle", comboBoxDetailStyle);

            #endregion

            #region Picker
            Style PickerDetailStyle = new Style(typeof(CustomDatePicker))
            {
                BasedOn = (Style)FindResource("PickerDetailStyleBase")
            };
            Setter headerPickerSetter = new Setter();
            headerPickerSetter.Property = SfPicker.HeaderBackgroundColorProperty;
            // The picker header takes SecondMainColor, matching the combo box selection colour.
            headerPickerSetter.Value = this["SecondMainColor"];

            PickerDetailStyle.Setters.Add(headerPickerSetter);

            Add("PickerDetailStyle", PickerDetailStyle);

            #endregion

            #region Attach

            Style attachStyle = new Style(typeof(ImageButton))
            {
                BasedOn = (Style)FindResource("AttachButtonStyleBase")
            };
            Setter attachSetter = new Setter();
            attachSetter.Property = VisualElement.BackgroundColorProperty;
            attachSetter.Value = this["SecondMainColor"];

            attachStyle.Setters.Add(attachSetter);

            Add("AttachButtonStyle", attachStyle);
            #endregion
            #region BusyIndicator

            Style busyStyle = new Style(typeof(SfBusyIndicator))
            {
                BasedOn = (Style)FindResource("BusyIndicatorBase")
            };
            Setter textBusyIndicatorSetter = new Setter();
            textBusyIndicatorSetter.Property = SfBusyIndicator.TextColorProperty;
            textBusyIndicatorSetter.Value = this["FirstMainColor"];
            busyStyle.Setters.Add(textBusyIndicatorSetter);

            // Added without a key, this becomes an implicit style keyed by its target type, so it
            // applies to every SfBusyIndicator in scope that sets no explicit Style.
            Add(busyStyle);

            #endregion
        }

        /// <summary>
        /// Looks up a base resource by key, first in this dictionary and then in the running
        /// application's resources. The checks skip the second lookup when there is no current
        /// Application or it has no resource dictionary.
        /// </summary>
        private object FindResource(string key)
        {
            if (TryGetValue(key, out object value))
                return value;

            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            // Reached only when both lookups missed, so a key found nowhere goes to this
            // dictionary's own indexer rather than being returned as a null base style.
            return this[key];
        }
    }
}
