/*
 * Registers a repeating Shiny background job, of type PeriodicSyncCall, that runs every 15
 * minutes.
 */
using Microsoft.Extensions.DependencyInjection;
using Shiny;
using Shiny.Jobs;
using System;

namespace AuditManager
{
    public class AuditManagerStartup : ShinyStartup
    {
        public override void ConfigureServices(IServiceCollection services)
        {
            // The string is the job's identifier. It may also run in the foreground and needs no
            // charger or battery level.
            var jobInfo = new JobInfo(typeof(Services.PeriodicSyncCall), "PeriodicSyncCall")
            {
                RunOnForeground = true,
                PeriodicTime = TimeSpan.FromMinutes(15),
                BatteryNotLow = false,
                DeviceCharging = false,
                Repeat = true
            };

            services.RegisterJob(jobInfo);
        }
    }
}
