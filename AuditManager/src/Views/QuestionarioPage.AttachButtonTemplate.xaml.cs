/*
 * Builds a template's controls in code: a stack layout holding an image button and a label, bound
 * to ButtonCommand, ButtonImage and TestoBottone. Each style is found by key, first in the
 * resources of the parentValues elements in order, then in the application resources. parentValues
 * must be set before LoadDataTemplate runs.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace AuditManager.Views {

    public partial class QuestionarioPage : BasePage {

        private sealed partial class AttachButtonTemplate {
            /// <summary>
            /// A null array makes FindStyle throw when the foreach starts.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate(){
                StackLayout layout = new StackLayout();
                layout.Style = FindStyle("StackLayoutTemplateAttachStyle");

                ImageButton button = new ImageButton();
                button.SetBinding(ImageButton.CommandProperty, "ButtonCommand");
                button.SetBinding(ImageButton.SourceProperty, "ButtonImage");
                button.Style = FindStyle("AttachButtonStyle");
                layout.Children.Add(button);

                Label label = new Label();
                label.Style = FindStyle("LabelButtonStyle");
                label.SetBinding(Label.TextProperty, "TestoBottone");
                layout.Children.Add(label);

                return layout;
            }

            private Xamarin.Forms.Style FindStyle(string key){
                foreach (object parent in parentValues)
                {
                    // The first matching dictionary wins, and entries that are not VisualElement
                    // are skipped.
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        return (Xamarin.Forms.Style)value;
                }
                // If the stored value is not a Style, the cast throws InvalidCastException.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return (Xamarin.Forms.Style)appValue;
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
