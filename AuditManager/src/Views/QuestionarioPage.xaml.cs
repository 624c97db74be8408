/*
 * Runs a questionnaire screen. Each time it appears, it subscribes to messages from the view
 * model, popups, the attachment list and the bindable stack layout. It then builds a new
 * QuestionarioViewModel from the navigation parameter, sizes the attachment panel by device idiom,
 * and loads and filters the questions. The messages switch the busy indicator, open and close the
 * filter, search and attachment panels, reload the questions or scroll to a question index.
 * OnDisappearing removes every subscription made here, detaches the orientation handler and closes
 * the timer started on appearing. Back navigation is gated by two database checks on the current
 * audit and category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AuditManager.Controls;
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.ViewModels;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AuditManager.Views
{
    public partial class QuestionarioPage : BasePage
    {
        /// <summary>
        /// Replaced by a new instance on every OnAppearing. The message handlers read this property
        /// when they run, so they always use the current instance.
        /// </summary>
        QuestionarioViewModel Modello { get; set; }
        /// <summary>
        /// Kept from the constructor because the view model that needs it is only built in
        /// OnAppearing.
        /// </summary>
        NavigationParameterModel Parametro { get; set; }

        public QuestionarioPage(NavigationParameterModel parametro)
        {
            Parametro = parametro;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Only the topmost popup is closed here, and only when the stack has at least one
            // entry.
            if (PopupNavigation.Instance.PopupStack != null && PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync();
            }

            // Subscriptions are made on every appearance. Each has a matching Unsubscribe in
            // OnDisappearing, so handlers do not pile up when the page is shown again.
            MessagingCenter.Subscribe<QuestionarioViewModel>(this, Messages.OperationStarted.ToString(), (sender) =>
            {
                content.IsVisible = false;
                busyindicator.IsBusy = true;
            });
            MessagingCenter.Subscribe<QuestionarioViewModel>(this, Messages.OperationFinished.ToString(), (sender) =>
            {
                content.IsVisible = true;
                busyindicator.IsBusy = false;
            });

            MessagingCenter.Subscribe<QuestionarioViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, alertValues) =>
            {
                await AlertVibrate(alertValues);
            });

            MessagingCenter.Subscribe<QuestionarioViewModel, string>(this, Messages.ClosedFilterMessage.ToString(), (sender, parametro) =>
            {
                // Only "F" or "ALL" closes the filter panel. Any other value leaves it open.
                if (parametro.Equals("F") || parametro.Equals("ALL"))
                {
                    HideMenu();
                }
            });

            MessagingCenter.Subscribe<QuestionarioViewModel>(this, Messages.ClosedSearchMessage.ToString(), (sender) =>
            {
                searchMenu.IsVisible = false;
            });

            MessagingCenter.Subscribe<QuestionarioViewModel, ViewAuditDomandeRisposte>(this, QuestionMessages.AggiungiAllegato.ToString(), (sender, e) =>
            {
                ShowAttachmentMenu();
            });

            // The sender is typed as object, so any publisher that sends a
            // ViewAuditDomandeRisposte with this message matches. The handler clears the displayed
            // notes and then recomputes notes, actions, colours, date answer and parameters for
            // that single question. Actions depend on whether attachments can be added.
            MessagingCenter.Subscribe<object, ViewAuditDomandeRisposte>(this, QuestionMessages.AggiornaDomanda.ToString(), (sender, e) =>
            {
                e.NoteToView = string.Empty;
                e.GeneraNote();
                e.VerificaAzioni(Modello.AggiungiAllegatoVisible);
                e.InitColori();
                e.InitRispostaAsDate();
                e.InitRispostaParametri();
            });

            MessagingCenter.Subscribe<PopupAddDomandaPage, bool>(this, QuestionMessages.ReloadElenco.ToString(), (sender, check) =>
            {
                if (check)
                {
                    // The content is hidden and the busy indicator shown before the reload, but
                    // only when the popup reports true.
                    content.IsVisible = false;
                    busyindicator.IsBusy = true;
                    Modello.GetDomande();
                    Modello.FiltraDomande();
                }
            });

            MessagingCenter.Subscribe<BindableStackLayout, int>(this, Messages.SendElementIndex.ToString(), async (page, element) =>
            {
                try
                {
                    // ElementAt throws ArgumentOutOfRangeException for an index past the last
                    // child. The catch below logs it with the index, so a bad index in this async
                    // lambda does not surface as an unhandled exception.
                    View nextElement = stackLayoutDomande.Children.ElementAt(element);
                    if (nextElement != null)
                    {
                        await scrollViewDomande.ScrollToAsync(nextElement, ScrollToPosition.Center, true);
                    }
                }
                catch (Exception e)
                {
                    await FunctionsHelper.Log("ScrollToAsync", string.Format("{0} - {1}", element, e.Message), true);
                }
            });

            MessagingCenter.Subscribe<ListaAllegatiViewModel>(this, Messages.RefreshListMessage.ToString(), (sender) =>
            {
                Modello.GetDomande();
                Modello.FiltraDomande();
            });

            // Unlike the attachment-list refresh above, this one also closes both panels. After
            // reloading, it sets the scroll target to App.IndexDomanda again.
            MessagingCenter.Subscribe<QuestionarioViewModel>(this, Messages.RefreshListMessage.ToString(), (sender) =>
            {
                HideMenu();
                HideAttachmentMenu();
                Modello.GetDomande();
                Modello.FiltraDomande();
                stackLayoutDomande.ScrollToElement = App.IndexDomanda;
            });

            // Created after the subscriptions. The handlers only run when messages arrive, by
            // which time Modello has been assigned.
            Modello = new QuestionarioViewModel(Parametro);
            BindingContext = Modello;
            stackLayoutDomande.ScrollToElement = App.IndexDomanda;

            // On tablet or desktop the attachment panel is 130 units tall with a single horizontal
            // row. On phones it is 320 units tall with a three-column grid.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
            {
                DeviceOrientations current = CrossDeviceOrientation.Current.CurrentOrientation;
                ChangeOrientation(current);

                // With PositionProportional and WidthProportional, x=0 and y=1 anchor the panel at
                // the bottom left, and width 1 means full width. The height (130 here, 320 below)
                // is absolute.
                AbsoluteLayout.SetLayoutBounds(stackLayoutAllegati, new Rectangle(0, 1, 1, 130));
                listViewAllegati.LayoutManager = new LinearLayout();
                listViewAllegati.Orientation = Orientation.Horizontal;
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(stackLayoutAllegati, new Rectangle(0, 1, 1, 320));
                listViewAllegati.LayoutManager = new GridLayout { SpanCount = 3 };
            }
            AbsoluteLayout.SetLayoutFlags(stackLayoutAllegati, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            // Both panels start hidden before the questions are loaded.
            HideAttachmentMenu();
            HideMenu();
            Modello.GetDomande();
            Modello.FiltraDomande();
            // Resets shared App state: the detail index returns to 0 and the selected list filters
            // start empty.
            App.IndexDettaglio = 0;
            App.ValoriSelezionatiListaLavori = new List<ValoriFiltroSelezionati>();
            // Detached again in OnDisappearing, so repeated appearances do not add duplicate
            // handlers.
            CrossDeviceOrientation.Current.OrientationChanged += CurrentOnOrientationChanged;

            // The returned start time is passed back to DispatcherTimerEnd in OnDisappearing,
            // together with the audit id and this page's name.
            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<QuestionarioViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<QuestionarioViewModel, string>(this, Messages.ClosedFilterMessage.ToString());
            MessagingCenter.Unsubscribe<QuestionarioViewModel>(this, Messages.ClosedSearchMessage.ToString());
            MessagingCenter.Unsubscribe<QuestionarioViewModel, ViewAuditDomandeRisposte>(this, QuestionMessages.AggiungiAllegato.ToString());
            MessagingCenter.Unsubscribe<object, ViewAuditDomandeRisposte>(this, QuestionMessages.AggiornaDomanda.ToString());
            MessagingCenter.Unsubscribe<PopupAddDomandaPage, bool>(this, QuestionMessages.ReloadElenco.ToString());
            MessagingCenter.Unsubscribe<QuestionarioViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<QuestionarioViewModel>(this, Messages.OperationFinished.ToString());
            MessagingCenter.Unsubscribe<BindableStackLayout, int>(this, Messages.SendElementIndex.ToString());
            MessagingCenter.Unsubscribe<ListaAllegatiViewModel>(this, Messages.RefreshListMessage.ToString());
            MessagingCenter.Unsubscribe<QuestionarioViewModel>(this, Messages.RefreshListMessage.ToString());

            // The view model's own cleanup runs before the base page's OnDisappearing.
            Modello.OnDisappearing();
            base.OnDisappearing();

            CrossDeviceOrientation.Current.OrientationChanged -= CurrentOnOrientationChanged;

            // Reads Modello.Audit, so Modello must still be the instance built in OnAppearing.
            FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "QuestionarioPage");
        }

        protected override void FilterButton_Clicked(object sender, EventArgs e)
        {
            ShowFilterMenu();
            // Marks the filter panel as open, with its list view closed.
            Modello.IsOpenFilters = true;
            Modello.IsOpenFiltersList = false;
        }

        protected override void OnSearch_Clicked(object sender, EventArgs e)
        {
            searchMenu.IsVisible = true;
        }

        /// <summary>
        /// Returns true, which keeps the user on the page, unless VerificaRisposteNC and
        /// VerificaFlagMultimediale both return true. Only in that case does the base
        /// implementation decide. Each blocking case shows a different alert.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            bool checkQuestionario = App.Database.VerificaRisposteNC(Modello.Audit.IdAudit, Modello.Categoria.IdCategoria);
            bool dontNavigate = false;
            AlertModel message = new AlertModel
            {
                Title = AppResources.StringAlertGenericoTitle,
                OkButton = AppResources.StringButtonOK
            };

            if (checkQuestionario)
            {
                if (!App.Database.VerificaFlagMultimediale(Modello.Audit.IdAudit, Modello.Categoria.IdCategoria))
                {
                    message.Description = AppResources.StringAlertFlagMultimediale;
                    // The alert is not awaited, so the method returns true at once while the alert
                    // is still showing.
                    AlertVibrate(message).ContinueWith(task =>
                    {
                        dontNavigate = true;
                        return dontNavigate;
                    });
                }
                else
                {
                    return base.OnBackButtonPressed();
                }
            }
            else
            {
                message.Description = AppResources.StringAlertNcMancanti;
                // Shown when VerificaRisposteNC returns false. The multimedia check is then
                // skipped.
                AlertVibrate(message).ContinueWith(task =>
                {
                    dontNavigate = true;
                    return dontNavigate;
                });
            }
            return true;
        }

        void ShowFilterMenu()
        {
            filterMenu.IsVisible = true;
        }

        void ShowAttachmentMenu()
        {
            attachmentMenu.IsVisible = true;
        }

        void HideMenu()
        {
            filterMenu.IsVisible = false;
        }

        void HideAttachmentMenu()
        {
            attachmentMenu.IsVisible = false;
        }

        /// <summary>
        /// A tap on the filter overlay closes the filter panel without changing the view model's
        /// filter flags.
        /// </summary>
        void Handle_Tapped(object sender, EventArgs e)
        {
            HideMenu();
        }

        void HandleAttach_Tapped(object sender, EventArgs e)
        {
            HideAttachmentMenu();
        }

        void HandleSearch_Tapped(object sender, EventArgs e)
        {
            searchMenu.IsVisible = false;
        }

        void ChangeOrientation(DeviceOrientations orientation)
        {
        }

        /// <summary>
        /// Receives the new orientation and forwards it to ChangeOrientation, the same method
        /// OnAppearing calls with the starting orientation on tablet or desktop.
        /// </summary>
        void CurrentOnOrientationChanged(object sender, OrientationChangedEventArgs orientationChangedEventArgs)
        {
            ChangeOrientation(orientationChangedEventArgs.Orientation);
        }
    }
}
