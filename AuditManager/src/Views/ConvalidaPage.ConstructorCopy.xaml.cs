/*
 * Gives the partial ConvalidaPage its parameterless constructor, which only builds the page from
 * its XAML markup.
 */
using System.Timers;
using AuditManager.Models;
using AuditManager.Shared.Helpers;
using AuditManager.Shared.ViewModels;
using FFImageLoading.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DotNetCoreBase = AuditManager.Shared.Models;

namespace AuditManager.Views
{
    public partial class ConvalidaPage : BasePage
    {
        public ConvalidaPage()
        {
            // Must run before any code touches named XAML elements, whose fields stay null until
            // the markup is loaded.
            InitializeComponent();
        }
    }
}
