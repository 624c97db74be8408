/*
 * Constructs the page by loading the layout declared in its XAML file into this partial class; the
 * class attribute makes that XAML compile at build time rather than be parsed at runtime.
 */
using AuditManager.Common;
using AuditManager.Enumerations;
using AuditManager.Extensions;
using AuditManager.Models;
using AuditManager.Services;
using AuditManager.Services.Database;
using AuditManager.Services.Utility;
using AuditManager.Shared.Abstracts;
using AuditManager.Views.Popups;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditDetailPage : BasePage
    {
        public AuditDetailPage()
        {
            // Creates the XAML-declared elements and assigns their named fields, so this call must
            // come before any code that touches them.
            InitializeComponent();
        }
    }
}
