/*
 * Builds in code the visual tree for one group header row in a grouped list: a thin separator
 * strip on top, then a horizontal row holding an expand icon, a round marker, the group title and
 * a bracketed item count. Each element takes its look and visibility from bindings on the group
 * object's Level, IsExpand, Items and Key, or on the whole object, through converters found by
 * resource key. Resources are looked up on the page first and then on the application. No state is
 * kept, and each call creates a new tree.
 */
using Syncfusion.ListView.XForms;
using FFImageLoading.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AuditManager.Models;
using AuditManager.Converters;
using AuditManager.Helpers;
using AuditManager.ViewModels;
using Microsoft.AppCenter.Crashes;
using AuditManager.Services;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConvalidaPage : BasePage
    {
        /// <summary>
        /// Resolves every resource while the tree is built, so a missing key or a wrongly typed
        /// resource throws here rather than when bindings apply.
        /// </summary>
        private object LoadGroupHeaderTemplate()
        {
            // A key defined on the page shadows the same key at application level, and only the
            // application dictionary is used as a fallback.
            object FindResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var value))
                    return value;
                // This indexer is used without a TryGetValue check, so a key absent from both
                // dictionaries surfaces as an exception from the dictionary.
                return Application.Current.Resources[key];
            }

            var root = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The strip is 5 units high and pinned to the top of the root.
            var separator = new BoxView
            {
                BackgroundColor = (Color)FindResource("AppBackgroundColor"),
                HeightRequest = 5d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // Uses the same converter key and source path as the marker's visibility, so the two
            // are driven by identical inputs.
            separator.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("IntToBoolSubGroupHeader")));
            root.Children.Add(separator);

            var header = new StackLayout
            {
                Padding = new Thickness(20d, 10d),
                Orientation = StackOrientation.Horizontal
            };
            // The "." path hands the whole group object to the converter, together with the fixed
            // parameter "CONVALIDA".
            header.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding(".", converter: (IValueConverter)FindResource("BackgroundColorGroupHeader"), converterParameter: "CONVALIDA"));

            var expandImage = new CachedImage
            {
                Margin = new Thickness(0d, 0d, 10d, 0d),
                HeightRequest = 15d,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 15d
            };
            // Visibility uses the whole group, while the image source follows IsExpand, so the
            // icon updates when IsExpand raises a change notification.
            expandImage.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(".", converter: (IValueConverter)FindResource("GroupItem")));
            expandImage.SetBinding(CachedImage.SourceProperty,
                new Binding("IsExpand", converter: (IValueConverter)FindResource("BoolToImageGroupHeader")));
            header.Children.Add(expandImage);

            // A corner radius of 6 on a 12 by 12 frame is half the side, which draws the frame as
            // a circle.
            var marker = new Frame
            {
                Margin = new Thickness(0d, 0d, 10d, 0d),
                Padding = new Thickness(0d),
                CornerRadius = 6f,
                HeightRequest = 12d,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 12d
            };
            // Shares the GroupItem converter key with the expand icon's visibility, but here it is
            // fed the Items path and targets a colour.
            marker.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("Items", converter: (IValueConverter)FindResource("GroupItem")));
            marker.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("IntToBoolSubGroupHeader")));
            header.Children.Add(marker);

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)FindResource("DarkTextColor"),
                VerticalOptions = LayoutOptions.Center
            };
            // One converter key feeds both the font attributes and the font size, so that
            // converter must return a value suited to each target type.
            titleLabel.SetBinding(Label.FontAttributesProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("FontGroupHeader")));
            titleLabel.SetBinding(Label.FontSizeProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("FontGroupHeader")));
            titleLabel.SetBinding(Label.TextProperty, new Binding("Key"));
            header.Children.Add(titleLabel);

            var countLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            // Visibility uses IntToBoolGroupHeader, a different key from the one used by the
            // separator and the marker.
            countLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("IntToBoolGroupHeader")));

            // The brackets are separate labels that carry the same font bindings as the count, so
            // all three render in one style.
            var openLabel = new Label
            {
                Text = "(",
                TextColor = (Color)FindResource("DarkTextColor")
            };
            openLabel.SetBinding(Label.FontAttributesProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("FontGroupHeader")));
            openLabel.SetBinding(Label.FontSizeProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("FontGroupHeader")));
            countLayout.Children.Add(openLabel);

            var countLabel = new Label
            {
                TextColor = (Color)FindResource("DarkTextColor")
            };
            countLabel.SetBinding(Label.FontAttributesProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("FontGroupHeader")));
            countLabel.SetBinding(Label.FontSizeProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("FontGroupHeader")));
            countLabel.SetBinding(Label.TextProperty,
                new Binding("Items", converter: (IValueConverter)FindResource("ListCountGroupHeader")));
            countLayout.Children.Add(countLabel);

            var closeLabel = new Label
            {
                Text = ")",
                TextColor = (Color)FindResource("DarkTextColor")
            };
            closeLabel.SetBinding(Label.FontAttributesProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("FontGroupHeader")));
            closeLabel.SetBinding(Label.FontSizeProperty,
                new Binding("Level", converter: (IValueConverter)FindResource("FontGroupHeader")));
            countLayout.Children.Add(closeLabel);

            header.Children.Add(countLayout);
            // The separator was added to the root first, so it sits above the header row.
            root.Children.Add(header);

            return root;
        }
    }
}
