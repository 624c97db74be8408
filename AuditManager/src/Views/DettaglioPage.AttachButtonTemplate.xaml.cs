/*
 * Builds in code a layout holding an image button and a caption label, with both bound to
 * properties of the returned layout's binding context.
 */
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class DettaglioPage : BasePage
    {
        private object LoadAttachButtonTemplate()
        {
            var button = new ImageButton();
            // These paths resolve against the binding context the button inherits, so that object
            // needs ButtonCommand, ButtonImage and TestoBottone.
            button.SetBinding(ImageButton.CommandProperty, "ButtonCommand");
            button.SetBinding(ImageButton.SourceProperty, "ButtonImage");
            button.Style = (Xamarin.Forms.Style)FindStaticResource("AttachButtonStyle");

            Label label = new Label() { Style = (Xamarin.Forms.Style)FindStaticResource("LabelButtonStyle") };
            label.SetBinding(Label.TextProperty, "TestoBottone");

            var template = new StackLayout
            {
                Style = (Xamarin.Forms.Style)FindStaticResource("StackLayoutTemplateAttachStyle"),
                Children =
                    {
                        button,
                        label
                    }
            };
            return template;
        }
    }
}
