using AuditManager.Models;
using AuditManager.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    /// <summary>
    /// Shows the help of a question (text, or its attachment to open) or the data of a process.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupHelpPage : PopupPage
    {
        public PopupHelpPage(NavigationParameterModel parametro)
        {
            InitializeComponent();
            BindingContext = new HelpViewModel(parametro);
        }
    }
}
