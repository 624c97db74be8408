// Stand-in for Syncfusion SfTextInputLayout (Syncfusion.Core.XForms): a container around one input
// view, with hint and error texts shown as plain properties.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        Filled,
        Outlined
    }

    public class LabelStyle
    {
        public double FontSize { get; set; }
    }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        // The input view is the content, so it takes this layout's binding context.
        public static readonly BindableProperty InputViewProperty = BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), null,
            propertyChanged: (b, o, n) => ((SfTextInputLayout)b).Content = (View)n);
        public static readonly BindableProperty HasErrorProperty = Create(nameof(HasError), typeof(bool), false);
        public static readonly BindableProperty ContainerTypeProperty = Create(nameof(ContainerType), typeof(ContainerType), ContainerType.Filled);
        public static readonly BindableProperty ContainerBackgroundColorProperty = Create(nameof(ContainerBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ErrorColorProperty = Create(nameof(ErrorColor), typeof(Color), Color.Red);
        public static readonly BindableProperty FocusedColorProperty = Create(nameof(FocusedColor), typeof(Color), Color.Default);
        public static readonly BindableProperty UnfocusedColorProperty = Create(nameof(UnfocusedColor), typeof(Color), Color.Default);

        public View InputView { get => (View)GetValue(InputViewProperty); set => SetValue(InputViewProperty, value); }
        public bool HasError { get => (bool)GetValue(HasErrorProperty); set => SetValue(HasErrorProperty, value); }
        public ContainerType ContainerType { get => (ContainerType)GetValue(ContainerTypeProperty); set => SetValue(ContainerTypeProperty, value); }
        public Color ContainerBackgroundColor { get => (Color)GetValue(ContainerBackgroundColorProperty); set => SetValue(ContainerBackgroundColorProperty, value); }
        public Color ErrorColor { get => (Color)GetValue(ErrorColorProperty); set => SetValue(ErrorColorProperty, value); }
        public Color FocusedColor { get => (Color)GetValue(FocusedColorProperty); set => SetValue(FocusedColorProperty, value); }
        public Color UnfocusedColor { get => (Color)GetValue(UnfocusedColorProperty); set => SetValue(UnfocusedColorProperty, value); }

        /// <summary>
        /// Hint and ErrorText are plain properties in this stub, so no binding can target them and
        /// neither text is shown; Syncfusion's SfTextInputLayout makes both bindable and draws the
        /// hint, and it shows the error text while HasError is true.
        /// </summary>
        public string Hint { get; set; }
        public string ErrorText { get; set; }
        public bool EnablePasswordVisibilityToggle { get; set; }
        public View LeadingView { get; set; }
        public LabelStyle HintLabelStyle { get; set; }
        public LabelStyle HelperLabelStyle { get; set; }
        public LabelStyle ErrorLabelStyle { get; set; }

        private static BindableProperty Create(string name, System.Type type, object value)
        {
            return BindableProperty.Create(name, type, typeof(SfTextInputLayout), value);
        }
    }
}
