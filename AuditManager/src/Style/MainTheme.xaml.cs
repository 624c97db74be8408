/*
 * Builds a resource dictionary whose entries are declared in the accompanying XAML markup and
 * loaded when an instance is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FFImageLoading.Forms;
using FFImageLoading.Transformations;

using Syncfusion.XForms.Buttons;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfPicker.XForms;
using Syncfusion.SfTabView.XForms;
using Syncfusion.SfTabView.XForms.Base;
using Syncfusion.XForms.ComboBox;

using AuditManager.Controls;


namespace AuditManager.Style
{
    public partial class MainTheme : ResourceDictionary
    {
        public MainTheme()
        {
            // Without this call the dictionary stays empty and none of the markup's resources are
            // available.
            InitializeComponent();
        }
    }
}
