/*
 * Backs the settings page: the constructor switches off the inherited visibility flags and wires a
 * privacy command that logs the request and then opens the privacy policy link.
 */
using System;
using System.Threading.Tasks;
using AuditManager.Helpers;
using AuditManager.Models;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Types;
using AuditManager.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {         
        #region Command

        public Command PrivacyCommand { get; set; }

        #endregion

        #region Ctor

        public SettingsViewModel()
        {
            // Each visibility flag starts false, so none of the controls these flags govern appear
            // on this page.
            AddAuditVisible = false;
            SearchVisible = false;
            AllegatoPrincipaleVisible = false;
            RispostaMultiplaVisible = false;
            DettaglioAuditVisible = false;
            StampaVisible = false;
            ListaLavoriVisible = false;
            ListaLavoriCompletaVisible = false;
            FilterHomeVisible = false;
            CompletaVisible = false;
            FilterVisible = false;
            AddDomandaVisible = false;
            NotificaListaLavoriVisible = false;
            ConvalidaVisible = false;
            AggiungiAllegatoVisible = false;
            AggiungiAllegatoNCVisible = false;
            AllegatoPrincipaleVisible = false;

            // Command takes a plain delegate, so this async lambda starts the handler without the
            // command waiting for it to finish.
            PrivacyCommand = new Command(async () => await ExecutePrivacyCommand());
        }

        #endregion

        #region Implementation
        

        private async Task ExecutePrivacyCommand()
        {
            await FunctionsHelper.Log("ExecutePrivacyCommand", string.Empty, true);
            // The log call is awaited first, so its entry is written before the link is opened.
            await Launcher.OpenAsync(Constants.PrivacyPolicyLink);
        }

    
        #endregion
    }
}
