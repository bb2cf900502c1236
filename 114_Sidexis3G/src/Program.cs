/*
 * Holds a window-handle string for the shell, ends leftover Sidiin and SidiinServer processes, and
 * exposes a static automation-id flag. The stopper first tries to connect to the "sidexispipe"
 * named pipe for up to five seconds, then kills every process with either name. Connection
 * failures are logged and do not stop the kill step. Each kill is attempted separately, so one
 * failure does not skip the rest.
 */
using System;
using System.Diagnostics;
using System.Threading;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Shell.Contracts;

namespace Sidexis3G
{
  internal class Sidexis3GShellProperties : IShellProperties
  {
    public Sidexis3GShellProperties(string hwnd)
    {
      this.Hwnd = hwnd;
    }
    public string Hwnd { get; private set; }
  }

  internal abstract class SidiinStopper
  {
    /// <summary>
    /// Stops SIDIIN server process that may be left open from a
    /// previous Sidexis execution.
    /// </summary>
    internal static void StopSidiinProcessesAsync(ILogger logger)
    {
      // The thread is started and never joined, so the caller returns at once while the connect
      // wait and the kills run in the background.
      new Thread(() => StopSidiinProcesses(logger)).Start();
    }

    /// <summary>
    /// Stops SIDIIN server process by connecting to it
    /// in 'sidexispipe' and then killing remaining processes.
    /// </summary>
    private static void StopSidiinProcesses(ILogger logger)
    {
      try
      {
        var sidiinPipe = new System.IO.Pipes.NamedPipeClientStream(
            ".",
            "sidexispipe",
            System.IO.Pipes.PipeDirection.InOut,
            System.IO.Pipes.PipeOptions.None,
            System.Security.Principal.TokenImpersonationLevel.Impersonation);

        // Blocks for up to 5000 ms; a timeout throws TimeoutException, which is logged at info
        // level instead of as a warning.
        sidiinPipe.Connect(5000);
      }
      catch (TimeoutException)
      {
        logger.Info("[StopSidiinProcesses] Reached timeout while trying to connect to SIDIIN server.");
      }
      catch (Exception e)
      {
        logger.Warn("[StopSidiinProcesses] An exception was caught while stopping SIDIIN server.", e);
      }
      // Runs whether or not the connect succeeded, because both catch blocks fall through to here.
      StopSidiinProcessesHarshly(logger);
    }

    /// <summary>
    /// Stops the SIDIIN server process by killing it without waiting.
    /// </summary>
    private static void StopSidiinProcessesHarshly(ILogger logger)
    {
      StopProcessesWithName("Sidiin", logger);
      StopProcessesWithName("SidiinServer", logger);
    }

    private static void StopProcessesWithName(string processName, ILogger logger)
    {
      var remainingSidiinProcesses = Process.GetProcessesByName(processName);
      for (int i = 0; i < remainingSidiinProcesses.Length; i++)
      {
        var sidiinProcess = remainingSidiinProcesses[i];
        // Logged before the kill attempt, so the warning appears even if Kill then throws.
        logger.Warn($"[StopSidiinProcesses] A remaining '{processName}' process was stopped during Sidexis4 client start.");
        try
        {
          sidiinProcess.Kill();
        }
        catch (Exception e)
        {
          logger.Error($"[StopSidiinProcesses] An exception was caught while stopping remaining '{processName}' processes", e);
        }
      }
    }
  }

  public abstract class AutoGenerateAutomationIdConfiguration
  {
    private static bool _isAutoGenerateAutomationIdEnabled;
    public static bool IsAutoGenerateAutomationIdEnabled => _isAutoGenerateAutomationIdEnabled;
  }
}
