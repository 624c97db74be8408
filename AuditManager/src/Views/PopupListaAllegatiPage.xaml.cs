using AuditManager.Data;
using AuditManager.Models;
using AuditManager.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    /// <summary>
    /// Lists the attachments and evidences of a question, or of one answer detail.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupListaAllegatiPage : PopupPage
    {
        ListaAllegatiViewModel Modello { get; set; }

        public PopupListaAllegatiPage(ViewAuditDomandeRisposte parametro)
        {
            InitializeComponent();
            Modello = new ListaAllegatiViewModel(parametro);
            BindingContext = Modello;
        }

        public PopupListaAllegatiPage(NavigationParameterModel parametro)
        {
            InitializeComponent();
            Modello = new ListaAllegatiViewModel(parametro);
            BindingContext = Modello;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The same choice the view model makes when it reloads after a delete.
            if (Modello.Domanda != null)
                Modello.GetAllegati();
            else
                Modello.GetAllegatiDettaglio();
        }
    }
}
