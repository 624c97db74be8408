/*
 * Backs the side menu. It reads the user name, user image and online state from Settings once when
 * it is built, creates a one-entry menu and a version label, and turns taps into MessagingCenter
 * messages that the page layer handles for navigation, logout confirmation and settings. Each
 * command logs the action through FunctionsHelper before sending its message.
 */
using AuditManager.Data;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Resx;
using AuditManager.Views;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AuditManager.ViewModels
{
    /// <summary>
    /// Preserve keeps every member when the linker trims the app, since bindings reach these
    /// properties only by name.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class HomePageMasterViewModel : BaseViewModel
    {
        public ObservableCollection<HomePageMenuItem> MenuItems { get; set; }
        private string nomeUtente;

        public string NomeUtente
        {
            get => nomeUtente;
            set
            {
                nomeUtente = value;
                OnPropertyChanged("NomeUtente");
            }
        }
        private string immagineUtente;

        public string ImmagineUtente
        {
            get => immagineUtente;
            set
            {
                immagineUtente = value;
                OnPropertyChanged("ImmagineUtente");
            }
        }

        private string versioneApp;

        public string VersioneApp
        {
            get => versioneApp;
            set
            {
                versioneApp = value;
                OnPropertyChanged("VersioneApp");
            }
        }

        public Command<HomePageMenuItem> MenuItemCommand { get; set; }
        public Command<object> SettingsCommand { get; set; }
        public Command<object> LogoutCommand { get; set; }

        public HomePageMasterViewModel()
        {
            IsVisible = true;
            IsOnline = Settings.IsAppOnline;
            NomeUtente = Settings.UserName;
            ImmagineUtente = Settings.UserImage;

            // The menu has one entry, My Audits, pointing at AuditListPage, with its icon and text
            // colour taken from app resources.
            MenuItems = new ObservableCollection<HomePageMenuItem>(new[]
            {
                new HomePageMenuItem { Id = 0, Title = AppResources.StringMyAudits, Image=FunctionsHelper.SetImageString("icon_menu_myaudit_green.png"),TextColor=FunctionsHelper.GetColorFromResource("FourthMainColor"), TargetType=typeof(AuditListPage)}
            });
            MenuItemCommand = new Command<HomePageMenuItem>(item => ExecuteMenuItemCommand(item));
            LogoutCommand = new Command<object>(item => ExecuteLogoutCommand(item));
            SettingsCommand = new Command<object>(item => ExecuteSettingsCommand(item));
            VersioneApp = "v. " + VersionTracking.CurrentVersion + "." + VersionTracking.CurrentBuild;
        }

        private async void ExecuteMenuItemCommand(HomePageMenuItem item)
        {
            await FunctionsHelper.Log("ExecuteMenuItemCommand", item.Title, true);
            // Matching is by localized title, so only the My Audits entry sends a message and any
            // other entry is logged and ignored.
            if (item.Title.Equals(AppResources.StringMyAudits))
            {
                MessagingCenter.Send(this, Messages.HomePage.ToString());
            }
        }

        private async void ExecuteLogoutCommand(object item)
        {
            await FunctionsHelper.Log("ExecuteLogoutCommand", item.ToString(), true);
            // Does not log out here; it sends ConfermaLogout as the message payload so the page
            // can ask the user and then run it.
            MessagingCenter.Send(this, Messages.DisplayLogoutMessage.ToString(), ConfermaLogout);
        }

        private async void ExecuteSettingsCommand(object item)
        {
            await FunctionsHelper.Log("ExecuteSettingsCommand", item.ToString(), true);
            MessagingCenter.Send(this, Messages.Settings.ToString());
        }
    }
}
