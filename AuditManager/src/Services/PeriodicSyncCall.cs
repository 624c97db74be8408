/*
 * Background job (run every 15 minutes by the scheduler AuditManagerStartup configures): when the
 * device is connected, the app is online and no sync is running, it runs the same database sync as
 * the toolbar's sync button. Pages redraw their toolbar on ToggleSyncButtons (true = data synced,
 * reload the lists) and view models refresh the sync icon on EsistonoElementiNonSincronizzati.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using Shiny.Jobs;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.Services
{
    public class PeriodicSyncCall : IJob
    {
        public async Task Run(JobInfo jobInfo, CancellationToken cancelToken)
        {
            if (cancelToken.IsCancellationRequested || !Settings.IsDeviceConnected || !Settings.IsAppOnline || Settings.IsSyncing)
                return;

            var synced = false;
            MessagingCenter.Send(this, Messages.ToggleSyncButtons.ToString(), synced);
            try
            {
                var result = await FunctionsHelper.SyncDatabase(false);
                synced = result.IsSuccess;
            }
            catch (Exception ex)
            {
                await FunctionsHelper.Log("PeriodicSyncCall", ex.Message);
            }
            finally
            {
                MessagingCenter.Send(this, Messages.ToggleSyncButtons.ToString(), synced);
                MessagingCenter.Send(this, Messages.EsistonoElementiNonSincronizzati.ToString());
            }
        }
    }
}
