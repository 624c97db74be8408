/*
 * Builds, in code, the row shown for each answer: a horizontal StackLayout holding one label bound
 * to the answer's description, with font attributes taken from IsPlaceholder through the
 * BoolToItalic converter. Resources are looked up in the given parent elements and dictionaries in
 * order, then in the application's resources. Template classes A and B build the same row from
 * their stored parentValues.
 */
using Xamarin.Forms;

namespace AuditManager.Views {
    public partial class DettaglioCodificatoPage : BasePage {
        /// <summary>
        /// Walks parentValues in order and returns the first match, so earlier entries win;
        /// elements are searched through their Resources, dictionaries directly, and other entries
        /// are skipped.
        /// </summary>
        private static object FindTemplateResource(object[] parentValues, string key)
        {
            foreach (var parent in parentValues)
            {
                if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                    return value;
                if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
                    return dictionaryValue;
            }
            // Used only when no parent holds the key.
            return Application.Current.Resources[key];
        }

        private static StackLayout CreateAnswerLayout(object[] parentValues)
        {
            var layout = new StackLayout
            {
                Margin = new Thickness(5),
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal
            };

            var label = new Label();
            // Both casts here and at 32 expect an IValueConverter and a Color; any other resource
            // type throws InvalidCastException.
            label.SetBinding(Label.FontAttributesProperty, new Binding("IsPlaceholder", converter: (IValueConverter)FindTemplateResource(parentValues, "BoolToItalic")));
            label.FontSize = 12;
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.SetBinding(Label.TextProperty, "DescRisposteDettaglioAttributo");
            label.TextColor = (Color)FindTemplateResource(parentValues, "DarkTextColor");
            label.VerticalOptions = LayoutOptions.Center;

            layout.Children.Add(label);
            return layout;
        }

        private sealed class AnswerTemplateA {
            internal object[] parentValues;
            internal DettaglioCodificatoPage root;

            /// <summary>
            /// Builds a new layout on each call, so no two items share controls.
            /// </summary>
            internal object LoadDataTemplate() {
                return CreateAnswerLayout(parentValues);
            }
        }

        private sealed class AnswerTemplateB {
            internal object[] parentValues;
            internal DettaglioCodificatoPage root;

            internal object LoadDataTemplate() {
                return CreateAnswerLayout(parentValues);
            }
        }

        private sealed partial class AnswerTemplateC {
            internal object[] parentValues;
            internal DettaglioCodificatoPage root;
        }
    }
}
