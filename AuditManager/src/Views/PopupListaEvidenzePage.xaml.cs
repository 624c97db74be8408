/*
 * Shows a ListaEvidenzeViewModel built from one answer row. The list is loaded each time the popup
 * appears, not in the constructor.
 */
using AuditManager.Data;
using AuditManager.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    /// <summary>
    /// Lists the evidences of a question.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupListaEvidenzePage : PopupPage
    {
        /// <summary>
        /// Kept so that OnAppearing reloads the same instance that is set as BindingContext.
        /// </summary>
        ListaEvidenzeViewModel Modello { get; set; }

        public PopupListaEvidenzePage(ViewAuditDomandeRisposte parametro)
        {
            InitializeComponent();
            Modello = new ListaEvidenzeViewModel(parametro);
            BindingContext = Modello;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Modello.GetAllegati();
        }
    }
}
