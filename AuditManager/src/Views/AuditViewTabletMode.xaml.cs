/*
 * A selectable cell whose bindable IsSelectedVisible flag, set in code or through a two-way
 * binding, is copied by the change callback onto the visibility of its isSelectedVisible element.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditViewTabletMode : ViewCell
    {
        /// <summary>
        /// Defaults to false, and the callback fires only on a real change, so assigning false
        /// first leaves the element untouched.
        /// </summary>
        public static readonly BindableProperty IsSelectedVisibleProperty =
            BindableProperty.Create("IsSelectedVisible", typeof(bool), typeof(AuditViewTabletMode), false, BindingMode.TwoWay,
                null, IsSelectedVisiblePropertyChanged, null, null, null);

        public bool IsSelectedVisible
        {
            get => (bool)GetValue(IsSelectedVisibleProperty);
            set => SetValue(IsSelectedVisibleProperty, value);
        }

        /// <summary>
        /// The element is reached through the cell, which needs InitializeComponent to have run.
        /// </summary>
        private static void IsSelectedVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((AuditViewTabletMode)bindable).isSelectedVisible.IsVisible = (bool)newValue;

        public AuditViewTabletMode()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

}
