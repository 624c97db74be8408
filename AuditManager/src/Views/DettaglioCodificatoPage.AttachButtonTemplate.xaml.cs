/*
 * Builds the data template for attach buttons, an image button with a caption label underneath,
 * and looks up the styles it uses by key. Styles are found in the page's resources first, then in
 * the application's.
 */
using AuditManager.Models;
using AuditManager.Services;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class DettaglioCodificatoPage : BasePage
    {
        public DettaglioCodificatoPage()
        {
            InitializeComponent();
      }

        /// <summary>
        /// Builds the template of an attach button: an image button with its caption below.
        /// </summary>
        private DataTemplate CreateAttachButtonTemplate()
        {
            // The factory lambda runs each time the template is realized, so every item gets its
            // own layout, button and label rather than sharing one instance.
            return new DataTemplate(() =>
            {
                StackLayout stackLayout = new StackLayout();
                stackLayout.Style = FindStyle("StackLayoutTemplateAttachStyle");

                ImageButton imageButton = new ImageButton();
                // These bindings resolve against each item's binding context, which must expose
                // ButtonCommand, ButtonImage and TestoBottone.
                imageButton.SetBinding(ImageButton.CommandProperty, "ButtonCommand");
                imageButton.SetBinding(ImageButton.SourceProperty, "ButtonImage");
                imageButton.Style = FindStyle("AttachButtonStyle");
                stackLayout.Children.Add(imageButton);

                Label label = new Label();
                label.Style = FindStyle("LabelButtonStyle");
                label.SetBinding(Label.TextProperty, "TestoBottone");
                stackLayout.Children.Add(label);

                return stackLayout;
            });
        }

        private Xamarin.Forms.Style FindStyle(string key)
        {
            object value;
            // Page resources win over application resources for the same key. If the page entry
            // exists but is not a Style, the result is null and the application is not consulted.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value as Xamarin.Forms.Style;
            }
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Xamarin.Forms.Style;
            }
            // Callers assign the result directly, so a key found nowhere leaves that control
            // without the style.
            return null;
        }
    }
}
