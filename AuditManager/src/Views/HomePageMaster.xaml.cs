/*
 * Code-behind for a menu page that binds to its own view model and exposes the menu list through a
 * public field. While the page is visible, an online/offline message from any BaseViewModel copies
 * the app's online setting into the view model; the subscription is added on appearing and removed
 * on disappearing.
 */
using System;
using Xamarin.Forms;
using AuditManager.ViewModels;
using Rg.Plugins.Popup.Services;
using AuditManager.Models;

namespace AuditManager.Views
{
    public partial class HomePageMaster : BasePage
    {

        /// <summary>
        /// Yields null if BindingContext holds any other type.
        /// </summary>
        private ViewModels.HomePageMasterViewModel Modello

        {

            get { return BindingContext as ViewModels.HomePageMasterViewModel; }

        }

        public ListView ListView;

        public HomePageMaster()
        {
            InitializeComponent();

            BindingContext = new HomePageMasterViewModel();
            // Must follow InitializeComponent, which creates MenuItemsListView.
            ListView = MenuItemsListView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // EVENTO CHE SUBISCO QUANDO CAMBIA LO STATO (ONLINE/OFFLINE)
            MessagingCenter.Subscribe<BaseViewModel>(this, PopUpMessages.PopUpOffline.ToString(), (sender) =>
            {
                // The sender is ignored; the state is re-read from Settings.
                Modello.IsOnline = Settings.IsAppOnline;
            });
        }

        protected override void OnDisappearing()
        {
            // UNSUBSCRIBE ALL
            MessagingCenter.Unsubscribe<BaseViewModel>(this, PopUpMessages.PopUpOffline.ToString());
            Modello.OnDisappearing();
            
            base.OnDisappearing();
        }
    }
}
