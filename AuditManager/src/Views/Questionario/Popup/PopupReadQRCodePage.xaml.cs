/*
 * Scans a QR code, reads its text as a GUID and looks up the matching record in the app database.
 * On a match it sends the record through MessagingCenter under the AddNC message name and closes
 * the popup; otherwise it shows a not-found message and keeps scanning.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZXing;
using AuditManager.Models.Tables;
using Guid = System.Guid;
using AuditManager.Models;
using AuditManager.Resx;
using Rg.Plugins.Popup.Services;

namespace AuditManager.Views.Questionario.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupReadQRCodePage : PopupPage
    {
        public string GuidToPrint { get; set; }

        public PopupReadQRCodePage()
        {
            InitializeComponent();
            this.scannerOverlay.BottomText = AppResources.ReadQRCodeStandardMessage;
        }

        /// <summary>
        /// Once set, this page instance ignores every later scan result.
        /// </summary>
        private bool _ncFound;

        private async void Scanner_OnScanResult(Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_ncFound)
                    return;

                // Line breaks are removed first, so a code whose text ends in a CR or LF still
                // parses as a GUID.
                var idRispostaDettaglioGuidString = result.Text.Replace("\r", "").Replace("\n", "");
                Guid idRispostaDettaglioGuid;
                // Text that is not a GUID gives null, so it shows the same message as an unknown
                // GUID.
                var nc = Guid.TryParse(idRispostaDettaglioGuidString, out idRispostaDettaglioGuid)
                    ? App.Database.GetAuditRispostaDettaglioFromIdRispostaDettaglioGuid(idRispostaDettaglioGuid)
                    : null;

                if (nc == null)
                    this.scannerOverlay.BottomText = AppResources.ReadQRCodeNCNotFound;
                else
                {
                    // Set before the await, so results queued while the popup closes cannot send a
                    // second message.
                    _ncFound = true;
                    MessagingCenter.Send(nc, NavigationMessage.AddNC.ToString());
                    await PopupNavigation.Instance.PopAsync(true);
                }
            });
        }

        /// <summary>
        /// Closes the popup without sending any record.
        /// </summary>
        private async void ResetButton_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
