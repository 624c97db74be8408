// Stand-in for Syncfusion SfPicker (Syncfusion.SfPicker.XForms): a column picker shown as a dialog.
// Setting SelectedItem raises SelectionChanged with the old and new values; the default footer
// holds real OK and Cancel buttons, and OK raises OkButtonClicked and closes the dialog.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public enum PickerMode
    {
        Default,
        Dialog
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object OldValue { get; set; }

        public object NewValue { get; set; }
    }

    public class SfPicker : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(object), null);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfPicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfPicker)b).SelectionChanged?.Invoke(b, new SelectionChangedEventArgs { OldValue = o, NewValue = n }));
        public static readonly BindableProperty ColumnHeaderTextProperty = Create(nameof(ColumnHeaderText), typeof(object), null);
        public static readonly BindableProperty IsOpenProperty = Create(nameof(IsOpen), typeof(bool), false);
        public static readonly BindableProperty PickerModeProperty = Create(nameof(PickerMode), typeof(PickerMode), PickerMode.Default);
        public static readonly BindableProperty ShowHeaderProperty = Create(nameof(ShowHeader), typeof(bool), true);
        public static readonly BindableProperty ShowFooterProperty = Create(nameof(ShowFooter), typeof(bool), false);
        public static readonly BindableProperty ShowColumnHeaderProperty = Create(nameof(ShowColumnHeader), typeof(bool), false);
        public static readonly BindableProperty HeaderTextProperty = Create(nameof(HeaderText), typeof(string), null);
        public static readonly BindableProperty HeaderTextColorProperty = Create(nameof(HeaderTextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty HeaderBackgroundColorProperty = Create(nameof(HeaderBackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ColumnHeaderTextColorProperty = Create(nameof(ColumnHeaderTextColor), typeof(Color), Color.Default);

        public SfPicker()
        {
            Button ok = new Button { Text = "OK" };
            ok.Clicked += (sender, e) =>
            {
                IsOpen = false;
                OkButtonClicked?.Invoke(this, EventArgs.Empty);
            };
            Button cancel = new Button { Text = "CANCEL" };
            // Cancel only closes the dialog here and raises no event, unlike the real picker,
            // which raises CancelButtonClicked.
            cancel.Clicked += (sender, e) => IsOpen = false;
            FooterView = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancel, ok } };
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler OkButtonClicked;

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object ColumnHeaderText { get => GetValue(ColumnHeaderTextProperty); set => SetValue(ColumnHeaderTextProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public PickerMode PickerMode { get => (PickerMode)GetValue(PickerModeProperty); set => SetValue(PickerModeProperty, value); }
        public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
        public bool ShowColumnHeader { get => (bool)GetValue(ShowColumnHeaderProperty); set => SetValue(ShowColumnHeaderProperty, value); }
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public Color HeaderTextColor { get => (Color)GetValue(HeaderTextColorProperty); set => SetValue(HeaderTextColorProperty, value); }
        public Color HeaderBackgroundColor { get => (Color)GetValue(HeaderBackgroundColorProperty); set => SetValue(HeaderBackgroundColorProperty, value); }
        public Color ColumnHeaderTextColor { get => (Color)GetValue(ColumnHeaderTextColorProperty); set => SetValue(ColumnHeaderTextColorProperty, value); }

        // The dialog's footer; replaced by callers that bring their own buttons.
        public View FooterView { get; set; }

        // Looks, set from code only.
        public double PickerWidth { get; set; }
        public double SelectedItemFontSize { get; set; }
        public double UnSelectedItemFontSize { get; set; }
        public Color SelectedItemTextColor { get; set; }
        public Color UnSelectedItemTextColor { get; set; }
        public Color SelectionBackgroundColor { get; set; }
        public Color BorderColor { get; set; }
        public Color OKButtonBackgroundColor { get; set; }
        public Color OKButtonTextColor { get; set; }
        public Color CancelButtonBackgroundColor { get; set; }
        public Color CancelButtonTextColor { get; set; }

        private static BindableProperty Create(string name, Type type, object value)
        {
            return BindableProperty.Create(name, type, typeof(SfPicker), value);
        }
    }
}
