/*
 * A list cell whose code-behind exposes two bindable properties: one shows or hides the markup
 * element named isSelectedVisible, the other carries an object from the surrounding page. Changes
 * reach the cell through static callbacks that cast the bindable back to AuditView.
 */
using System;
using Xamarin.Forms;

namespace AuditManager.Views
{
	public partial class AuditView : ViewCell
	{

        public static readonly BindableProperty IsSelectedVisibleProperty = BindableProperty.Create(nameof(IsSelectedVisible), typeof(bool), typeof(AuditViewTabletMode), false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsSelectedVisiblePropertyChanged);

        //IsSelectedVisible
        public bool IsSelectedVisible
        {
            get { return (bool)GetValue(IsSelectedVisibleProperty); }
            set
            {
                SetValue(IsSelectedVisibleProperty, value);
            }
        }

        private static void IsSelectedVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ctrl = bindable as AuditView;
            // Copies the new bool onto the element's visibility, so the element stays as its
            // markup sets it until the property first changes.
            ctrl.isSelectedVisible.IsVisible = (bool)newValue;
        }

        public AuditView ()
		{
			try {
				// Builds the markup and assigns named fields such as isSelectedVisible, which the
				// visibility callback needs.
				InitializeComponent ();
			} catch (Exception ex) {
				throw ex;
			}
		}

        public static readonly BindableProperty ParentContextProperty = BindableProperty.Create(nameof(ParentContext), typeof(object), typeof(AuditView), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnParentContextPropertyChanged);

        public object ParentContext
        {
            get
            {
                return GetValue(ParentContextProperty);
            }
            set
            {
                SetValue(ParentContextProperty, value);
            }
        }

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Null values and unchanged references are ignored, so clearing ParentContext runs no
            // extra step.
            if (newValue != oldValue && newValue != null)
            {
                (bindable as AuditView).ParentContext = newValue;
               
            }
        }
    }
}
