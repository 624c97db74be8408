// Stand-in for Shiny.Jobs: job descriptions, the job interface and a job manager that runs jobs
// on a timer (RunOnForeground with a PeriodicTime) and on demand, one run per job at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace Shiny.Jobs
{
    public class JobInfo
    {
        public JobInfo(Type jobType, string identifier)
        {
            Type = jobType;
            Identifier = identifier;
        }

        public Type Type { get; }

        public string Identifier { get; }

        public TimeSpan? PeriodicTime { get; set; }

        public bool RunOnForeground { get; set; }

        public bool Repeat { get; set; } = true;

        public bool BatteryNotLow { get; set; }

        public bool DeviceCharging { get; set; }
    }

    public interface IJob
    {
        Task Run(JobInfo jobInfo, CancellationToken cancelToken);
    }

    public class JobRunResult
    {
        /// <summary>
        /// The job argument is ignored in this stub, so a result carries only the exception;
        /// Shiny's JobRunResult also keeps the job in its Job property.
        /// </summary>
        public JobRunResult(JobInfo job, Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Success => Exception == null;
    }

    /// <summary>
    /// Only Run is declared in this stub; Shiny's IJobManager also has members that register,
    /// cancel and list jobs.
    /// </summary>
    public interface IJobManager
    {
        // Runs the job now and completes when it has finished; a run already going is joined.
        Task<JobRunResult> Run(string jobIdentifier, CancellationToken cancelToken = default);
    }

    sealed class JobManager : IJobManager, IDisposable
    {
        readonly IServiceProvider services;
        readonly List<JobInfo> jobs;
        readonly Dictionary<string, Task<JobRunResult>> running = new Dictionary<string, Task<JobRunResult>>();
        readonly List<Timer> timers = new List<Timer>();
        readonly CancellationTokenSource stopping = new CancellationTokenSource();

        public JobManager(IServiceProvider services, IEnumerable<JobInfo> jobs)
        {
            this.services = services;
            this.jobs = jobs.ToList();
        }

        public void Start()
        {
            foreach (var job in jobs.Where(j => j.RunOnForeground && j.PeriodicTime > TimeSpan.Zero))
            {
                timers.Add(new Timer(_ => Run(job.Identifier), null, job.PeriodicTime.Value, job.PeriodicTime.Value));
            }
        }

        public Task<JobRunResult> Run(string jobIdentifier, CancellationToken cancelToken = default)
        {
            lock (running)
            {
                var job = jobs.FirstOrDefault(j => j.Identifier == jobIdentifier);
                if (job == null)
                {
                    return Task.FromResult(new JobRunResult(null, new ArgumentException("No job " + jobIdentifier)));
                }
                if (!running.TryGetValue(jobIdentifier, out var run) || run.IsCompleted)
                {
                    run = running[jobIdentifier] = Task.Run(() => RunJob(job, cancelToken));
                }
                return run;
            }
        }

        async Task<JobRunResult> RunJob(JobInfo job, CancellationToken cancelToken)
        {
            Exception error = null;
            using (var cancel = CancellationTokenSource.CreateLinkedTokenSource(cancelToken, stopping.Token))
            {
                try
                {
                    var instance = (IJob)ActivatorUtilities.CreateInstance(services, job.Type);
                    await instance.Run(job, cancel.Token);
                }
                catch (Exception e)
                {
                    error = e;
                    Console.Error.WriteLine("JOB " + job.Identifier + " failed: " + e);
                }
            }
            // A job that does not repeat leaves the schedule after its run.
            if (!job.Repeat)
            {
                lock (running)
                {
                    jobs.Remove(job);
                }
            }
            return new JobRunResult(job, error);
        }

        public void Dispose()
        {
            stopping.Cancel();
            timers.ForEach(t => t.Dispose());
        }
    }
}
