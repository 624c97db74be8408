// Stand-in for Syncfusion SfPopupLayout (Syncfusion.SfPopupLayout.XForms): a popup whose view is
// built from PopupView.ContentTemplate when it first opens and takes the layout's binding context.
// Opening (IsOpen, Show, ShowRelativeToView) raises Opened, closing raises Closed.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum RelativePosition
    {
        AlignTop,
        AlignBottom
    }

    public enum AutoSizeMode
    {
        None,
        Height
    }

    public enum AppearanceMode
    {
        OneButton,
        TwoButton
    }

    public class PopupStyle : BindableObject
    {
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(PopupStyle), 1d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(PopupStyle), 0d);

        public double BorderThickness { get => (double)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double HeaderFontSize { get; set; }
        public FontAttributes HeaderFontAttribute { get; set; }
        public Color AcceptButtonTextColor { get; set; }
        public Color DeclineButtonTextColor { get; set; }
    }

    public class PopupView : ContentView
    {
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(PopupView), null);
        public static readonly BindableProperty PopupStyleProperty = BindableProperty.Create(nameof(PopupStyle), typeof(PopupStyle), typeof(PopupView), null,
            defaultValueCreator: b => new PopupStyle());
        public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(PopupView), true);
        public static readonly BindableProperty ShowFooterProperty = BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(PopupView), true);

        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public PopupStyle PopupStyle { get => (PopupStyle)GetValue(PopupStyleProperty); set => SetValue(PopupStyleProperty, value); }
        public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
        public AutoSizeMode AutoSizeMode { get; set; }
        public AppearanceMode AppearanceMode { get; set; }
        public string HeaderTitle { get; set; }
        public string AcceptButtonText { get; set; }
        public string DeclineButtonText { get; set; }
        public ICommand DeclineCommand { get; set; }
    }

    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty PopupViewProperty = BindableProperty.Create(nameof(PopupView), typeof(PopupView), typeof(SfPopupLayout), null,
            propertyChanged: (b, o, n) => ((PopupView)n).Parent = (Element)b, defaultValueCreator: b => new PopupView { Parent = (Element)b });
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false,
            propertyChanged: (b, o, n) => ((SfPopupLayout)b).OnIsOpenChanged((bool)n));

        public event EventHandler Opened;

        public event EventHandler Closed;

        public PopupView PopupView { get => (PopupView)GetValue(PopupViewProperty); set => SetValue(PopupViewProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        public void Show(bool fullScreen = false)
        {
            // fullScreen is ignored in this stub; the popup only opens.
            IsOpen = true;
        }

        public void ShowRelativeToView(View view, RelativePosition position, double x, double y)
        {
            // The view, position and offsets are ignored in this stub, which only opens the popup,
            // whereas the real layout places the popup next to the given view.
            IsOpen = true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetInheritedBindingContext(PopupView, BindingContext);
        }

        private void OnIsOpenChanged(bool open)
        {
            if (open && PopupView.Content == null && PopupView.ContentTemplate != null)
            {
                PopupView.Content = (View)PopupView.ContentTemplate.CreateContent();
            }
            (open ? Opened : Closed)?.Invoke(this, EventArgs.Empty);
        }
    }
}
