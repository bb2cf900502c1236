/*
 * Periodically gathers raw data eraser jobs from registered factories and queues each job's Erase
 * call on a QueueRunner. ExecuteJob adds a single job to the same queue. Jobs that throw are
 * reported to the logger through the runner's error callback. One lock guards the factory list and
 * every call into the runner, including the timer callback, and shutdown calls are passed straight
 * to the runner.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser;

namespace Evvovik.Sidexis.Business.Common.RawDataEraser;

public sealed class RawDataEraserScheduler : IRawDataEraserScheduler
{
    private readonly object _lock;

    private readonly QueueRunner _queueRunner;
    private readonly IntervalScheduler _intervalScheduler;

    private readonly List<IEraserSchedulerJobFactory> _jobFactories;

    private readonly ILogger _logger;

    /// <summary>
    /// Asks the registered job factories about once a minute (the activation time window of the erasers is under a
    /// minute wide) and runs their jobs one after the other on the queue runner's thread.
    /// </summary>
    public RawDataEraserScheduler(ILoggerService loggerService)
    {
        _lock = new object();
        _jobFactories = new List<IEraserSchedulerJobFactory>();
        _logger = loggerService.GetLogger(GetType());
        _queueRunner = new QueueRunner(e => _logger.Error("A raw data eraser job failed.", e), nameof(RawDataEraserScheduler));
        _intervalScheduler = new IntervalScheduler(TimeBoundary.NotSet, AddJobsToScheduler);
        // The interval starts inside the constructor, so ticks can occur before any factory is
        // registered; such ticks collect nothing and log nothing.
        _intervalScheduler.Start(TimeSpan.FromMinutes(1));
    }

    public void RegisterJobFactory(IEraserSchedulerJobFactory factory)
    {
        lock (_lock)
            _jobFactories.Add(factory);
    }

    public void ExecuteJob(IEraserJob job)
    {
        lock (_lock)
            _queueRunner.AddWorkItem(job.Erase);
    }

    public void TriggerShutdown()
    {
        lock (_lock)
            _queueRunner.TriggerShutdown();
    }

    public void WaitForShutdownCompletion()
    {
        lock (_lock)
            _queueRunner.WaitForShutdownCompletion();
    }

    /// <summary>
    /// Asks the factories in registration order and collects all their jobs before logging the
    /// count once and enqueueing them. For example, factories returning 2 and 1 jobs give one log
    /// line with 3 and three work items.
    /// </summary>
    private void AddJobsToScheduler()
    {
        lock (_lock)
        {
            List<IEraserJob> eraserJobs = new();

            foreach (var jobFactory in _jobFactories)
                eraserJobs.AddRange(jobFactory.GetJobs());

            if (eraserJobs.Count > 0)
            {
                _logger.Info(string.Format("Schedule {0} raw data eraser job(s) for execution.", eraserJobs.Count));
                foreach (var job in eraserJobs)
                    _queueRunner.AddWorkItem(job.Erase);
            }
        }
    }
}
