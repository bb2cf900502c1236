using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Configuration;

namespace Sidexis3G
{
  /// <summary>
  /// Watches the application shutdown.
  /// If the shutdown does not finish inside a timeout, the process will be killed.
  /// </summary>
  internal class ApplicationExitWatchdog
  {
    /// <summary>
    /// Incremented atomically so that only the first call to Start gets past the check, even when
    /// calls race; every later call throws.
    /// </summary>
    private static int _startCount;

    /// <summary>
    /// Starts the watchdog.
    /// </summary>
    /// <param name="logger">Service to use for logging.</param>
    public static void Start(ILogger logger)
    {
      // Ensure to allow it only once
      if (Interlocked.Increment(ref _startCount) != 1)
        throw new Exception("ApplicationExitWatchdog can only be started once.");

      // Start watch dog function
      var threadStartedEvent = new AutoResetEvent(false);
      // Background thread, so a shutdown that completes normally ends the process without waiting
      // for the sleep to finish.
      var thread = new Thread(() =>
      {
        // The thread started successfully 
        // but we will block on the new thread until the watchdog should start
        threadStartedEvent.Set();

        // Started when shutdown begins; if the process still exists after this delay, the shutdown
        // is treated as hung.
        Thread.Sleep(SidexisCommonConfiguration.AppCloseWatchdogTimeout);

        // If we are still running it's possible we have a hang on shutdown
        // Let's get some information about the threads so we can try to determine why.
        string threadsSummary = Process.GetCurrentProcess().Threads.Cast<ProcessThread>().Select(processThread => string.Format("ThreadId: {0} - State: {1} - WaitReason: {2}", processThread.Id, processThread.ThreadState, (processThread.ThreadState == System.Diagnostics.ThreadState.Wait) ? processThread.WaitReason.ToString() : "[NOT-WAITING]")).Aggregate((s1, s2) => s1 + "\r\n" + s2);
        logger.Error("The application shutdown request timed out. Using 'Environment.Exit(-1)' now to kill the process. Threads:\r\n" + threadsSummary);
        // Exit code -1 marks the forced termination; nothing runs on this thread after this call.
        Environment.Exit(-1);
      }) { IsBackground = true, Name = "AvailableDiskSpaceWatchdog" };
      thread.Start();
      // Blocks the caller until the watchdog thread is actually running, so the timeout counts
      // from this point on.
      threadStartedEvent.WaitOne();
    }
  }
}
