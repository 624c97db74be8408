/*
 * Builds the page from its compiled XAML and resolves its view model from the dependency injection
 * service provider.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.ServicesInterface;
using AuditManager.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.Extensions.DependencyInjection;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccediAuditPage : BasePage
    {
        public AccediAuditPage()
        {
            InitializeComponent();
            // GetRequiredService throws when AccediAuditVM is not registered, so the page cannot
            // be built without it.
            this.BindingContext = Container.ServiceProvider.GetRequiredService<AccediAuditVM>();
        }
    }
}
