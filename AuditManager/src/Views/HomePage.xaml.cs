/*
 * Hosts the app's master-detail shell and turns messages from the menu view model and other
 * senders into navigation, logout and work-list notification. Handlers are registered in
 * OnAppearing and removed in OnDisappearing, so the page reacts only while it is shown. Navigation
 * messages carry a NavigationParameterModel: GoToPage builds an instance of its TargetType, pushes
 * it onto the Detail stack and closes the master pane. GoToDetail builds such a model from
 * database lookups and re-sends it as an AddNC message, which the loop subscription passes to
 * GoToPage. Logout and SendNotificaListaLavori both may ask for confirmation before calling
 * FunctionsHelper.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Extensions;
using AuditManager.ViewModels;
using Xamarin.Forms;

namespace AuditManager.Views
{
    public partial class HomePage : MasterDetailPage
    {
        public HomePage()
        {
            InitializeComponent();

            // Popover shows the master as an overlay on the detail, which is why each handler
            // below sets IsPresented to false once it finishes.
            MasterBehavior = MasterBehavior.Popover;
            Xamarin.Forms.PlatformConfiguration.WindowsSpecific.Page.SetToolbarDynamicOverflowEnabled(
                            On<Xamarin.Forms.PlatformConfiguration.Windows>(), false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<HomePageMasterViewModel, ConfirmModel>(this, Messages.DisplayLogoutMessage.ToString(), async (sender, confirmValues) =>
            {
                await Logout(confirmValues);
            });

            // Any sender may publish this, as long as it uses exactly these type arguments.
            MessagingCenter.Subscribe<object, (int idAudit, int? idCategoria)>(this, Messages.NotificaListaLavori.ToString(), async (sender, idAuditCategoria) =>
            {
                await SendNotificaListaLavori(idAuditCategoria.idAudit, idAuditCategoria.idCategoria);
            });

            MessagingCenter.Subscribe<HomePageMasterViewModel>(this, Messages.HomePage.ToString(), (sender) =>
            {
                // Replacing MainPage swaps the whole root and its navigation stack rather than
                // pushing a page.
                Application.Current.MainPage = App.GetMainPage();
                IsPresented = false;
            });
            MessagingCenter.Subscribe<HomePageMasterViewModel>(this, Messages.Settings.ToString(), async (sender) =>
            {
                var page = (Page)Activator.CreateInstance(typeof(SettingsPage));
                await Detail.Navigation.PushAsync(page);
                IsPresented = false;
            });

            // The AuditRisposteDettaglio here is the sender itself. MessagingCenter matches on
            // name and type arguments, so this does not collide with the AddNC subscription below,
            // which takes a NavigationParameterModel argument.
            MessagingCenter.Subscribe<AuditRisposteDettaglio>(this, NavigationMessage.AddNC.ToString(), (auditRisposteDettaglio) =>
            {
                GoToDetail(auditRisposteDettaglio);
            });

            // Every NavigationMessage name, AddNC included, is routed to GoToPage.
            foreach (var item in Enum.GetNames(typeof(NavigationMessage)))
            {
                MessagingCenter.Subscribe<object, NavigationParameterModel>(this, item, async (sender, obj) =>
                            {
                                await GoToPage(obj);
                            });
            }
        }

        protected override void OnDisappearing()
        {
            // Each call must repeat the name and type arguments of its Subscribe call, or that
            // handler stays registered after the page goes away.
            MessagingCenter.Unsubscribe<HomePageMasterViewModel, ConfirmModel>(this, Messages.DisplayLogoutMessage.ToString());
            MessagingCenter.Unsubscribe<HomePageMasterViewModel>(this, Messages.HomePage.ToString());
            MessagingCenter.Unsubscribe<object, (int idAudit, int? idCategoria)>(this, Messages.NotificaListaLavori.ToString());
            MessagingCenter.Unsubscribe<HomePageMasterViewModel>(this, Messages.Settings.ToString());
            MessagingCenter.Unsubscribe<AuditRisposteDettaglio>(this, NavigationMessage.AddNC.ToString());

            foreach (var item in Enum.GetNames(typeof(NavigationMessage)))
            {
                MessagingCenter.Unsubscribe<object, NavigationParameterModel>(this, item);
            }

            base.OnDisappearing();
        }

        public async Task Logout(ConfirmModel confirmValues)
        {
            bool answer;
            // When this returns true, the caller's dialog texts are replaced by a warning about
            // unsynchronised data.
            var noSynched = App.Database.VerificaPreLogoutAsync();
            if (noSynched)
            {
                var valuesToDisplay = new ConfirmModel()
                {
                    Title = AppResources.LogoutConfirmTitle,
                    Description = AppResources.LogoutConfirmNotSynched + " " + AppResources.LogoutConfirmDescription,
                    OkButton = AppResources.ConfirmButtonText,
                    KoButton = AppResources.CancelButtonText
                };
                answer = await DisplayAlert(valuesToDisplay.Title, valuesToDisplay.Description, valuesToDisplay.OkButton, valuesToDisplay.KoButton);
            }
            else
            {
                answer = await DisplayAlert(confirmValues.Title, confirmValues.Description, confirmValues.OkButton, confirmValues.KoButton);
            }
            if (answer)
            {
                await FunctionsHelper.Logout();
            }

            // The master pane is closed whether or not the user confirmed.
            IsPresented = false;
        }

        private async Task GoToPage(NavigationParameterModel parametro)
        {
            // TargetType needs a public constructor taking a NavigationParameterModel; otherwise
            // Activator throws instead of navigating.
            var page = (Page)Activator.CreateInstance(parametro.TargetType, parametro);
            await Detail.Navigation.PushAsync(page);
            IsPresented = false;
        }

        public void GoToDetail(AuditRisposteDettaglio auditRisposteDettaglio)
        {
            // The audit's display blocks are flattened to one line: if ReplaceNewlines works as
            // the comment below says, "A\r\nB" becomes "A - B". BloccoApp4 joins BloccoApp2 and
            // BloccoApp3 first, so newlines inside either are flattened too.
            var Audit = App.Database.GetAudit(auditRisposteDettaglio.IdAudit);

            //replace \r\n with -
            Audit.BloccoApp1 = StringExtensions.ReplaceNewlines(Audit.BloccoApp1, " - ");
            Audit.BloccoApp4 = Audit.BloccoApp2 + " - " + Audit.BloccoApp3;
            Audit.BloccoApp4 = StringExtensions.ReplaceNewlines(Audit.BloccoApp4, " - ");

            var Domanda = App.Database.GetAuditDomandeRisposteByGuid(auditRisposteDettaglio.IdRispostaGuid);
            var Categoria = App.Database.GetAuditCategoriaById(Audit.IdAudit, 0, Domanda.IdCategoria);
            // Only the first checklist of the audit is used; it is null if the audit has none.
            var Checklist = App.Database.GetAuditChecklistByAudit(Audit.IdAudit).FirstOrDefault();
            var Model = new NavigationParameterModel()
            {
                Audit = Audit,
                Checklist = Checklist,
                Categoria = Categoria,
                Domanda = Domanda,
                Dettaglio = new[] { auditRisposteDettaglio },
                NavigationFrom = NavigationFrom.ListaLavori
            };

            // The model is re-sent rather than passed to GoToPage directly. Because the sender is
            // typed as object and the argument as NavigationParameterModel, it reaches the loop
            // handler and not the AddNC handler above.
            Model.TargetType = typeof(DettaglioPage);
            // The send is queued on the main thread, where the receiving handler pushes the page.
            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.AddNC.ToString(), Model);
            });
        }

        public async Task SendNotificaListaLavori(int idAudit, int? idCategoria)
        {
            var NumElementiNonSincronizzati = await App.Database.ContaElementiNonSincronizzatiAsync(idAudit);
            // With zero unsynchronised elements, answer stays true and the notification is sent
            // without asking.
            bool answer = true;
            if (NumElementiNonSincronizzati > 0)
            {
                var valuesToDisplay = new ConfirmModel()
                {
                    Title = AppResources.NotificaLista,
                    Description = AppResources.NotificaListaElementiNonSincronizzati,
                    OkButton = AppResources.ConfirmButtonText,
                    KoButton = AppResources.CancelButtonText
                };
                answer = await DisplayAlert(valuesToDisplay.Title, valuesToDisplay.Description, valuesToDisplay.OkButton, valuesToDisplay.KoButton);
            }
            if (answer)
            {
                await FunctionsHelper.NotificaListaLavori(idAudit, idCategoria);
            }
        }

    }
}
