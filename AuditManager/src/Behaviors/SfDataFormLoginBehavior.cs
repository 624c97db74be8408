/*
 * Styles and wires up a Syncfusion data form. On attach it hooks item generation and
 * binding-context changes, validates each field when it loses focus, and installs
 * DataFormLayoutManagerExt, which makes labels white and gives Entry editors resource-driven text
 * and placeholder colours on a transparent background. Each binding-context change moves a
 * PropertyChanged subscription from the old data object to the new one. Detaching removes these
 * handlers and drops the form reference.
 */
using System.ComponentModel;
using Syncfusion.XForms.DataForm;
using Xamarin.Forms;
using System;

namespace AuditManager.Behaviors
{
    public partial class SfDataFormLoginBehavior : Behavior<SfDataForm>
    {
        SfDataForm dataForm;
        /// <summary>
        /// The data object currently carrying OnPropertyChanged, kept so the handler can be removed
        /// when the context changes or the behavior detaches.
        /// </summary>
        INotifyPropertyChanged subscribedDataObject;

        protected override void OnAttachedTo(SfDataForm bindable)
        {
            base.OnAttachedTo(bindable);
            dataForm = bindable;
            this.dataForm.AutoGeneratingDataFormItem += OnAutoGeneratingDataFormItem;
            this.dataForm.BindingContextChanged += this.OnBindingContextChanged;
            this.dataForm.ValidationMode = ValidationMode.LostFocus;
            this.dataForm.LayoutManager = new DataFormLayoutManagerExt(dataForm);
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            // Unsubscribe from the previous object first, so a replaced data object no longer
            // calls into this behavior and at most one object is watched.
            if (subscribedDataObject != null)
            {
                subscribedDataObject.PropertyChanged -= OnPropertyChanged;
                subscribedDataObject = null;
            }
            if (dataForm.DataObject != null)
            {
                subscribedDataObject = this.dataForm.DataObject as INotifyPropertyChanged;
                subscribedDataObject.PropertyChanged += OnPropertyChanged;
            }
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void OnDetachingFrom(SfDataForm bindable)
        {
            base.OnDetachingFrom(bindable);
            this.dataForm.AutoGeneratingDataFormItem -= OnAutoGeneratingDataFormItem;
            var notifier = subscribedDataObject;
            if (notifier != null)
            {
                notifier.PropertyChanged -= OnPropertyChanged;
            }
            subscribedDataObject = null;
            this.dataForm.BindingContextChanged -= this.OnBindingContextChanged;
            // Cleared last because the unsubscribe steps above reach the form through this field.
            dataForm = null;
        }
    }

    public class DataFormLayoutManagerExt : DataFormLayoutManager
    {
        public DataFormLayoutManagerExt(SfDataForm dataForm) : base(dataForm)
        {
        }

        protected override View GenerateViewForLabel(DataFormItem dataFormItem)
        {
            View view = base.GenerateViewForLabel(dataFormItem);
            // Only Label views are recoloured; any other view generated for a label is returned
            // unchanged.
            if (view is Label)
            {
                (view as Label).TextColor = Color.White;
            }
            return view;
        }

        protected override void OnEditorCreated(DataFormItem dataFormItem, View editor)
        {
            if (editor is Entry)
            {
                (editor as Entry).TextColor = AuditManager.Helpers.FunctionsHelper.GetColorFromResource(AuditManager.Shared.Constants.Constants.ColoreBianco);
                (editor as Entry).PlaceholderColor = AuditManager.Helpers.FunctionsHelper.GetColorFromResource("PlaceholderColor");
                (editor as Entry).BackgroundColor = Color.Transparent;
            }
        }
    }
}
