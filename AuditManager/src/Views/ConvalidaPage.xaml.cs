/*
 * A Xamarin.Forms page that shows a view model's items in a two-level grouped list and reflects
 * the view model's state through MessagingCenter messages. Each time the page appears it closes a
 * lingering popup, subscribes to busy, alert and go-back messages, and starts a timer. It creates
 * the view model, grouping and data loads only on the first appearance. OnDisappearing removes the
 * same subscriptions, notifies the view model and closes the timer.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Services;
using AuditManager.ViewModels;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class ConvalidaPage : BasePage
    {
        private ConvalidaViewModel Modello { get; set; }
        private NavigationParameterModel Parametro { get; set; }

        public ConvalidaPage(NavigationParameterModel parametro)
        {
            this.Parametro = parametro;
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Closes only the topmost popup, so a page returning from a popup is not left covered
            // by it.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }

            // These subscriptions are added on every appearance and removed in OnDisappearing,
            // which keeps each handler registered once.
            MessagingCenter.Subscribe<ConvalidaViewModel>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });

            MessagingCenter.Subscribe<ConvalidaViewModel>(this, Messages.OperationFinished.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
            });

            MessagingCenter.Subscribe<ConvalidaViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, alertValues) =>
            {
                await AlertVibrate(alertValues);
            });

            MessagingCenter.Subscribe<ConvalidaViewModel>(this, Messages.GoBack.ToString(), async (sender) =>
            {
                await TornaIndietro();
            });


            // BindingContext is null only the first time, so returning to the page neither
            // replaces the view model nor adds duplicate group descriptors.
            if (BindingContext == null)
            {
                Modello = new ConvalidaViewModel(Parametro);
                this.BindingContext = Modello;

                // Descriptor order sets nesting: DescCategoria is the outer group and TestoDomanda
                // the inner one.
                listView.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
                {
                    PropertyName = "DescCategoria",
                });

                listView.DataSource.GroupDescriptors.Add(new Syncfusion.DataSource.GroupDescriptor()
                {
                    PropertyName = "TestoDomanda",
                });

                Modello.GetDomande();
                Modello.GetFirmeAuditPersone();
                Modello.GetFirme();
            }

            // The value recorded here is passed to DispatcherTimerEnd in OnDisappearing together
            // with the audit id.
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<ConvalidaViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<ConvalidaViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<ConvalidaViewModel>(this, Messages.OperationFinished.ToString());
            MessagingCenter.Unsubscribe<ConvalidaViewModel>(this, Messages.GoBack.ToString());

            Modello.OnDisappearing();
            base.OnDisappearing();


            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "ConvalidaPage");
        }
        private void ListView_Loaded(object sender, ListViewLoadedEventArgs e)
        {
            // The list opens with every group collapsed.
            listView.CollapseAll();
        }
        private void ListView_GroupExpanding(object sender, GroupExpandCollapseChangingEventArgs e)
        {
            // A group without SubGroups is an inner TestoDomanda group. Its expansion is cancelled
            // when the first item's TestoDettaglio is null or empty, so a question with no detail
            // stays closed.
            if (e.Groups.FirstOrDefault().SubGroups == null)
            {
                var domanda = e.Groups.FirstOrDefault().Items.Cast<AuditManager.Models.Views.ViewAuditConvalidaFirme>().FirstOrDefault();

                if (domanda != null)
                {
                    e.Cancel = (string.IsNullOrEmpty(domanda.TestoDettaglio) ? true : false);
                }
            }
        }
        private async Task TornaIndietro()
        {
            // Pops this page when the view model sends GoBack.
            await Navigation.PopAsync();
        }

    }
}
