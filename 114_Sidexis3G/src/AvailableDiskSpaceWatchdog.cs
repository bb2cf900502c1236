using System;
using System.Threading;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Sidexis3G
{
  internal class AvailableDiskSpaceWatchdog : VelnoLin.Tools.Extensions.Container.Contracts.ISupportShutdown
  {
    /// <summary>
    /// A check runs immediately on construction and then every 30 seconds.
    /// </summary>
    private readonly TimeSpan _checkTimespan = TimeSpan.FromSeconds(30);
    private readonly Timer _timer;
    /// <summary>
    /// Cleared by StopCheck after the first low-space warning or at shutdown; once false it is
    /// never set back.
    /// </summary>
    private bool _shouldCheck = true;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="loggerService">Service to get the logger from.</param>
    /// <param name="confirmMessageController">Controller used to show the low disk space message.</param>
    /// <param name="chunkService">Service to get to chunk service from.</param>
    public AvailableDiskSpaceWatchdog(ILoggerService loggerService, IConfirmMessageController confirmMessageController, IChunkService chunkService)
    {
      var logger = loggerService.GetLogger(GetType());
      _timer = new Timer(o => WatchDogCheckFunction(confirmMessageController, chunkService, logger));
      _timer.Change(TimeSpan.Zero, _checkTimespan);
    }

    #region Implementation of ISupportShutdown

    /// <inheritdoc />
    public void BeginStopNotificationAndEvents()
    {
      // Prevent starting a new check.
      StopCheck();
    }

    /// <inheritdoc />
    public void EndStopNotificationAndEvents()
    {
      // Only valid after BeginStopNotificationAndEvents has cleared the flag.
      if (_shouldCheck)
      {
        throw new Exception("Cannot call EndDispose bevore BeginDispose was called.");
      }
      // Wait for possible async shutdown commands that are in progress.
      lock (this)
      {
        _timer.Dispose();
      }
    }

    #endregion

    private void StopCheck()
    {
      // Cleared before taking the lock, so a callback already waiting on the lock returns without
      // checking.
      _shouldCheck = false;
      lock (this)
      {
        _timer.Change(Timeout.Infinite, Timeout.Infinite);
      }
      
    }

    private void WatchDogCheckFunction(IConfirmMessageController confirmMessageController, IChunkService chunkService, ILogger logger)
    {
      lock (this)
      {
        if (!_shouldCheck)
        {
          return;
        }

        // A failed check is only logged; the timer keeps running and tries again on the next tick.
        try
        {
          // Bytes divided by 1024 twice gives MB, for example 524288000 bytes is 500 MB.
          if (chunkService.GetAvailableSpaceInPData() / 1024.0 / 1024.0 < SidexisCommonConfiguration.MinimumPDataSizeForWatchdogInMB)
          {
            // show only once
            StopCheck();
            // Confirm with storage full message
            confirmMessageController.Show(new ConfirmMessage(Resources.Warning_LowSpaceInPDATA, null, false));
          }
        }
        catch (Exception exception)
        {
          logger.Warn("Could not check the available disk space.", exception);
        }
      }
    }
  }
}
