/*
 * Builds a data template that shows each item as one header-styled label: the bound Testo value in
 * bold, then " : ", then the bound Risposta value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRollPitchPage : BasePage
    {
        private static DataTemplate CreateItemTemplate()
        {
            // The factory runs once for each displayed item, so each item gets its own label and
            // spans.
            return new DataTemplate(() =>
            {
                // Fails at run time if the application resources have no Style under this key.
                var buttonLabel = new Label { Style = (Xamarin.Forms.Style)Application.Current.Resources["HeaderLabelStyle"] };

                var formatted = new FormattedString();
                var textSpan = new Span { FontAttributes = FontAttributes.Bold };
                textSpan.SetBinding(Span.TextProperty, new Binding("Testo"));
                formatted.Spans.Add(textSpan);
                formatted.Spans.Add(new Span { Text = " : " });
                var answerSpan = new Span();
                answerSpan.SetBinding(Span.TextProperty, new Binding("Risposta"));
                formatted.Spans.Add(answerSpan);
                buttonLabel.FormattedText = formatted;

                // FillAndExpand lets the label stretch across the row's full width.
                var stack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
                stack.Children.Add(buttonLabel);
                return stack;
            });
        }
    }
}
