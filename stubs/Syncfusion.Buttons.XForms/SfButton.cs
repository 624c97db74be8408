// Stand-in for Syncfusion SfButton, ToggleButton and SfCheckBox (Syncfusion.Buttons.XForms). A tap
// (IButtonController.SendClicked) toggles a checkable button, raises Clicked and runs Command;
// a change of IsChecked raises StateChanged and moves to the "Checked"/"Unchecked" visual state.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class StateChangedEventArgs : EventArgs
    {
        public bool? IsChecked { get; set; }
    }

    public class SfButton : ContentView, IButtonController
    {
        public static readonly BindableProperty CommandProperty = Create(nameof(Command), typeof(ICommand), null);
        public static readonly BindableProperty CommandParameterProperty = Create(nameof(CommandParameter), typeof(object), null);
        /// <summary>
        /// Text, TextColor, the font and the border values are only stored in this stub, and
        /// nothing draws them; Syncfusion's SfButton shows its Text with these looks.
        /// </summary>
        public static readonly BindableProperty TextProperty = Create(nameof(Text), typeof(string), null);
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = Create(nameof(FontSize), typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = Create(nameof(FontFamily), typeof(string), null);
        public static readonly BindableProperty FontAttributesProperty = Create(nameof(FontAttributes), typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), typeof(Color), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = Create(nameof(BorderWidth), typeof(double), 0d);
        public static readonly BindableProperty CornerRadiusProperty = Create(nameof(CornerRadius), typeof(double), 0d);
        public static readonly BindableProperty PressedBackgroundColorProperty = Create(nameof(PressedBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfButton)b).OnIsCheckedChanged((bool?)n));

        public event EventHandler Clicked;

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color PressedBackgroundColor { get => (Color)GetValue(PressedBackgroundColorProperty); set => SetValue(PressedBackgroundColorProperty, value); }
        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public bool IsCheckable { get; set; }

        private static BindableProperty Create(string name, Type type, object value)
        {
            return BindableProperty.Create(name, type, typeof(SfButton), value);
        }

        protected virtual void OnIsCheckedChanged(bool? value)
        {
            VisualStateManager.GoToState(this, value == true ? "Checked" : "Unchecked");
        }

        public void SendClicked()
        {
            if (!IsEnabled)
            {
                return;
            }
            if (IsCheckable)
            {
                IsChecked = IsChecked != true;
            }
            Clicked?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        /// <summary>
        /// Pressing does nothing in this stub, so PressedBackgroundColor is never applied;
        /// Syncfusion's SfButton takes that background while it is pressed.
        /// </summary>
        public void SendPressed()
        {
        }

        public void SendReleased()
        {
        }
    }

    public class ToggleButton : SfButton
    {
        public static readonly BindableProperty CheckedColorProperty = BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(ToggleButton), Color.Default);
        public static readonly BindableProperty UncheckedColorProperty = BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(ToggleButton), Color.Default);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(ToggleButton), TextAlignment.Start);

        public ToggleButton()
        {
            IsCheckable = true;
        }

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }
        public Color UncheckedColor { get => (Color)GetValue(UncheckedColorProperty); set => SetValue(UncheckedColorProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }

        protected override void OnIsCheckedChanged(bool? value)
        {
            base.OnIsCheckedChanged(value);
            StateChanged?.Invoke(this, new StateChangedEventArgs { IsChecked = value });
        }
    }

    /// <summary>
    /// This stub adds nothing to ToggleButton, so a tap only flips IsChecked between true and
    /// false; Syncfusion's SfCheckBox also draws a box and has an indeterminate third state when
    /// IsThreeState is set.
    /// </summary>
    public class SfCheckBox : ToggleButton
    {
    }
}
