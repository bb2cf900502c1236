/*
 * Keeps a process-wide count of hardware-rendering tokens under one static lock and picks WPF's
 * process render mode from it after every add or remove. The count starts at zero. A negative
 * count means software-only rendering and any other count means default rendering. When the
 * configuration already enables hardware acceleration, the render mode is never changed.
 */
using System.Threading;
using System.Windows.Interop;
using System.Windows.Media;
using Evvovik.Presentation.MediaManagement.Configuration;

namespace Evvovik.Presentation.MediaManagement
{
  public abstract class RenderModeSwitcher
  {
    private static readonly object _switchLock = new object();
    /// <summary>
    /// Each add raises it and each remove lowers it, so it goes negative only when removes
    /// outnumber adds.
    /// </summary>
    private static int _switchCounter;

    public static void AddEnableHardwareRenderingToken()
    {
      var lockTaken = false;
      object syncObject = _switchLock;

      try
      {
        // The ref flag ensures the finally block releases the monitor only if it was actually
        // acquired.
        Monitor.Enter(syncObject = _switchLock, ref lockTaken);
        ++_switchCounter;
        UpdateState();
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(syncObject);
      }
    }

    public static void RemoveEnableHardwareRenderingToken()
    {
      var lockTaken = false;
      object syncObject = _switchLock;

      try
      {
        Monitor.Enter(syncObject = _switchLock, ref lockTaken);
        --_switchCounter;
        UpdateState();
      }
      finally
      {
        if (lockTaken)
          Monitor.Exit(syncObject);
      }
    }

    private static void UpdateState()
    {
      // The counter still changes in this case, so later calls use the accumulated count.
      if (MediaManagementConfiguration.IsHardwareAccelerationEnabled)
        return;

      // Example: one add followed by two removes leaves -1, which selects SoftwareOnly.
      if (_switchCounter < 0)
        RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
      else
        RenderOptions.ProcessRenderMode = RenderMode.Default;
    }
  }
}
