/*
 * Builds, in code, the view for one signature entry: a vertical stack with an image above a text
 * label and a tap handler covering the whole stack. Every shown value comes from bindings, so it
 * only displays data once a binding context with those property names is set.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class ConvalidaPage : BasePage
    {
        private sealed class SignatureItemTemplate
        {
            public SignatureItemTemplate()
            {
            }

            internal object LoadDataTemplate()
            {
                // Each call creates a new, separate stack with its own children and gesture
                // recognizer.
                var container = new StackLayout
                {
                    Margin = new Thickness(20, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                // Command and parameter both resolve from the item's binding context, so a tap
                // anywhere on the stack runs that item's OpenSignCommand with its Posizione value.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "OpenSignCommand");
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Posizione");
                container.GestureRecognizers.Add(tapGestureRecognizer);

                var icon = new CachedImage
                {
                    Margin = new Thickness(5),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 40d,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                icon.SetBinding(CachedImage.SourceProperty, "Icona");
                icon.VerticalOptions = LayoutOptions.StartAndExpand;
                icon.WidthRequest = 40d;
                container.Children.Add(icon);

                var caption = new Label
                {
                    FontAttributes = FontAttributes.None,
                    FontSize = 12d,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                caption.SetBinding(Label.TextProperty, "Testo");
                // The caption colour is bound as well as its text, so each item sets its own
                // colour through ColoreTesto.
                caption.SetBinding(Label.TextColorProperty, "ColoreTesto");
                caption.VerticalOptions = LayoutOptions.End;
                caption.VerticalTextAlignment = TextAlignment.Center;
                container.Children.Add(caption);

                return container;
            }
        }
    }
}
