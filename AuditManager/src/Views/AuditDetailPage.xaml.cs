/*
 * Shows the details of one audit in a tab view. On its first appearance it builds the view model
 * from the navigation parameter and links view-model messages to alerts and a busy indicator. The
 * message subscriptions and the chart grid behavior are added on every appearance and removed on
 * every disappearance, so they stay paired when the user comes back to the page. A timer started
 * when the page appears is stopped when it disappears, along with the audit's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AuditManager.ViewModels;
using AuditManager.Resx;
using AuditManager.Models;
using AuditManager.Helpers;
using Syncfusion.XForms.TabView;
using AuditManager.Models.Tables;
using AuditManager.Behaviors;

namespace AuditManager.Views
{
    public partial class AuditDetailPage : BasePage
    {
        private AuditDetailViewModel Modello { get; set; }

        private NavigationParameterModel Parametro { get; set; }

        public AuditDetailPage(NavigationParameterModel parametro)
        {
            this.Parametro = parametro;
            InitializeComponent();
            listViewMappe.ItemTemplate = LoadDataTemplate();
            listViewPersone.ItemTemplate = new DataTemplate(new PersonaTemplate().LoadDataTemplate);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            MessagingCenter.Subscribe<AuditDetailViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString(), async (sender, alertValues) => await AlertVibrate(alertValues));
            MessagingCenter.Subscribe<AuditDetailViewModel>(this, Messages.OperationStarted.ToString(), (sender) => { content.IsVisible = false; busyindicator.IsBusy = true; });
            MessagingCenter.Subscribe<AuditDetailViewModel>(this, Messages.OperationFinished.ToString(), (sender) => { content.IsVisible = true; busyindicator.IsBusy = false; });

            // BindingContext is null only the first time, so the model is kept across later
            // appearances and GetPage and tab pruning run once.
            if (this.BindingContext == null)
            {
                this.Modello = new AuditDetailViewModel(this.Parametro)
                {
                    TabItemSelezionato = 0
                };
                this.BindingContext = this.Modello;
                chartGridView.Behaviors.Add(new ChartGridViewBehavior(Modello));

                // Must run before the checks below, which read IndicatoriVisibile and ListaMappe.
                this.Modello.GetPage();

                if (this.Modello.IndicatoriVisibile == false)
                {
                    // Tabs are found by their localized title, so this depends on the header text
                    // matching the resource string.
                    var item = sfTabView.Items.Where(s => s.Title == AppResources.StringDetailAuditsIndicatori).FirstOrDefault();
                    sfTabView.Items.Remove(item);
                }

                if (this.Modello.ListaMappe.Count == 0)
                {
                    var item = sfTabView.Items.Where(s => s.Title == AppResources.StringDetailAuditsDisegni).FirstOrDefault();
                    sfTabView.Items.Remove(item);
                }
            }
            else
            {
                // OnDisappearing clears the behaviors, so the behavior is re-added here with the
                // model kept from the first appearance.
                chartGridView.Behaviors.Add(new ChartGridViewBehavior(Modello));
            }

            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
            {
                // Tablets and desktops show every remaining header, so the count shrinks by one
                // for each tab removed above.
                sfTabView.VisibleHeaderCount = sfTabView.Items.Count();
            }
            else
            {
                sfTabView.VisibleHeaderCount = 4;
            }

            StartTime = FunctionsHelper.DispatcherTimerSetup();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<AuditDetailViewModel, AlertModel>(this, Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<AuditDetailViewModel>(this, Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<AuditDetailViewModel>(this, Messages.OperationFinished.ToString());
            chartGridView.Behaviors.Clear();
            Modello.OnDisappearing();
            base.OnDisappearing();
            // Pairs with the StartTime set in OnAppearing and tags it with this page's name.
            FunctionsHelper.DispatcherTimerEnd(this.StartTime, Modello.Audit.IdAudit, "AuditDetailPage");
        }
    }
}
