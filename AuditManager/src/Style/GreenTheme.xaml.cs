/*
 * Code-behind for a resource dictionary whose entries are declared in its paired XAML, which the
 * XamlCompilation attribute compiles at build time.
 */
using FFImageLoading.Forms;
using SkiaSharp;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using AuditManager.Controls;

namespace AuditManager.Style
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GreenTheme : ResourceDictionary
    {
        public GreenTheme()
        {
            // Loads the XAML-declared resources into this dictionary; without this call it stays
            // empty.
            InitializeComponent();
        }
    }
}
