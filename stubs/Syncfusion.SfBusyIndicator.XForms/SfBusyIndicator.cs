// Stand-in for Syncfusion SfBusyIndicator (Syncfusion.SfBusyIndicator.XForms): a view whose IsBusy
// (true until set otherwise) and looks are bindable properties, so triggers and bindings on them
// work; nothing is animated or drawn.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes
    {
        Default
    }

    public class SfBusyIndicator : View
    {
        public static readonly BindableProperty IsBusyProperty = Create(nameof(IsBusy), typeof(bool), true);
        public static readonly BindableProperty TextColorProperty = Create(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty AnimationTypeProperty = Create(nameof(AnimationType), typeof(AnimationTypes), AnimationTypes.Default);
        public static readonly BindableProperty ViewBoxWidthProperty = Create(nameof(ViewBoxWidth), typeof(double), 0d);
        public static readonly BindableProperty ViewBoxHeightProperty = Create(nameof(ViewBoxHeight), typeof(double), 0d);

        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public AnimationTypes AnimationType { get => (AnimationTypes)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
        public double ViewBoxWidth { get => (double)GetValue(ViewBoxWidthProperty); set => SetValue(ViewBoxWidthProperty, value); }
        public double ViewBoxHeight { get => (double)GetValue(ViewBoxHeightProperty); set => SetValue(ViewBoxHeightProperty, value); }

        static BindableProperty Create(string name, Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(SfBusyIndicator), defaultValue);
        }
    }
}
