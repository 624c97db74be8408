/*
 * Builds the item views for the detail page's lists in code and resolves the named resources they
 * need from the page's resource chain. FindStaticResource searches the given parent objects in
 * order, then the running application, and throws if the key is missing. Each nested template
 * holds a parentValues array that must be filled before LoadDataTemplate runs, because its
 * resource lookups walk that array. Every view it returns is a horizontal StackLayout whose
 * children bind to properties of the item it shows.
 */
using Acr.UserDialogs;
using AuditManager.Controls;
using AuditManager.Extensions;
using AuditManager.ViewModels;
using Syncfusion.SfImageEditor.XForms;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class DettaglioPage : BasePage
    {
        /// <summary>
        /// Takes the first match in array order, so a key defined both on an element and on the
        /// application resolves to whichever object comes first in parentValues.
        /// </summary>
        private static object FindStaticResource(object[] parentValues, string key)
        {
            // With a null array the search goes straight to Application.Current.
            if (parentValues != null)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                    if (parent is Application application && application.Resources != null && application.Resources.TryGetValue(key, out var applicationValue))
                        return applicationValue;
                }
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var currentValue))
                return currentValue;

            // A missing key throws instead of returning null, so a misspelled key fails at this
            // lookup rather than later inside a cast or binding.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        private sealed partial class RisposteDettaglioTemplate
        {
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var label = new Label();
                var layout = new StackLayout();

                layout.Margin = new Thickness(5d);
                layout.Padding = new Thickness(5d);
                layout.Orientation = StackOrientation.Horizontal;

                // The resource stored under this key must implement IValueConverter, or the cast
                // throws InvalidCastException.
                var italicConverter = (IValueConverter)FindStaticResource(parentValues, "BoolToItalic");
                label.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: italicConverter));
                label.FontSize = 12d;
                label.HorizontalOptions = LayoutOptions.FillAndExpand;
                label.SetBinding(Label.TextProperty, new Binding("DescRisposteDettaglioAttributo"));
                // This cast unboxes, so the resource must be a Color value; any other type throws.
                label.TextColor = (Color)FindStaticResource(parentValues, "DarkTextColor");
                label.VerticalOptions = LayoutOptions.Center;
                layout.Children.Add(label);

                // The layout has no binding context of its own here; its bindings resolve against
                // the item it ends up displaying.
                return layout;
            }
        }

        private sealed class StatoNCTemplate
        {
            internal object[] parentValues;
            internal DettaglioPage root;

            public StatoNCTemplate()
            {
            }

            internal object LoadDataTemplate()
            {
                var frame = new Frame();
                var label = new Label();
                var layout = new StackLayout();

                layout.Orientation = StackOrientation.Horizontal;

                frame.Margin = new Thickness(10d, 0d);
                frame.Padding = new Thickness(0d);
                frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ColoreStatoNC"));
                // A 6 radius on a 12 by 12 frame with zero padding draws a round dot, filled with
                // the bound ColoreStatoNC color.
                frame.CornerRadius = 6f;
                frame.HeightRequest = 12d;
                frame.HorizontalOptions = LayoutOptions.Start;
                frame.VerticalOptions = LayoutOptions.Center;
                frame.WidthRequest = 12d;
                layout.Children.Add(frame);

                label.HorizontalOptions = LayoutOptions.FillAndExpand;
                label.SetBinding(Label.TextProperty, new Binding("DescStatoNC"));
                label.VerticalOptions = LayoutOptions.Center;
                layout.Children.Add(label);

                return layout;
            }
        }

        private sealed partial class DettaglioItemTemplate
        {
            internal object[] parentValues;
            internal DettaglioPage root;

            public DettaglioItemTemplate()
            {
            }
        }
    }
}
