/*
 * Gives CategoriePage a parameterless constructor that only runs InitializeComponent to build the
 * page's visual tree.
 */
using Xamarin.Forms;
using AuditManager.ViewModels;
using AuditManager.Models;
using AuditManager.Views;
using AuditManager.Extensions;

using AuditManager.Services;
using AuditManager.Shared;

namespace AuditManager.Views {
    public partial class CategoriePage : BasePage
    {
        public CategoriePage()
        {
            this.InitializeComponent ();
        }
    }
}
