// Stand-in for Syncfusion SfDataForm (Syncfusion.XForms.DataForm): only what the app's login
// behaviour (never attached to a page) names: the form with its data object, validation mode,
// layout manager and item event, and a layout manager whose label view is a plain Label.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.DataForm
{
    public enum ValidationMode
    {
        LostFocus
    }

    public class DataFormItem
    {
    }

    public class AutoGeneratingDataFormItemEventArgs : EventArgs
    {
    }

    public class SfDataForm : View
    {
        public event EventHandler<AutoGeneratingDataFormItemEventArgs> AutoGeneratingDataFormItem;

        public object DataObject { get; set; }
        public ValidationMode ValidationMode { get; set; }
        public DataFormLayoutManager LayoutManager { get; set; }
    }

    public class DataFormLayoutManager
    {
        public DataFormLayoutManager(SfDataForm dataForm)
        {
        }

        protected virtual View GenerateViewForLabel(DataFormItem dataFormItem) => new Label();

        protected virtual void OnEditorCreated(DataFormItem dataFormItem, View editor)
        {
        }
    }
}
