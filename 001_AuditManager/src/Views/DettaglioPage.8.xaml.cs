using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class DettaglioPage : BasePage
    {
        private object LoadDataTemplate()
        {
            var button = new ImageButton();
            button.SetBinding(ImageButton.CommandProperty, "ButtonCommand");
            button.SetBinding(ImageButton.SourceProperty, "ButtonImage");
            // A missing key yields null, so the cast leaves the button unstyled rather than
            // throwing.
            button.Style = (Style)FindStaticResource("AttachButtonStyle");

            Label label = new Label() { Style = (Style)FindStaticResource("LabelButtonStyle") };
            label.SetBinding(Label.TextProperty, "TestoBottone");

            // Child order sets the layout: the image button comes first, with its caption after
            // it.
            var template = new StackLayout
            {
                Style = (Style)FindStaticResource("StackLayoutTemplateAttachStyle"),
                Children =
                    {
                        button,
                        label
                    }
            };
            return template;
        }

        private object FindStaticResource(string key)
        {
            // The page's own resources are checked first, so a page entry overrides an app-level
            // entry with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
