using System;
using System.Runtime.InteropServices;

namespace Sidexis3G {
  class SystemPowerManagement {
    [Flags]
    public enum EXECUTION_STATE : uint {
      ES_AWAYMODE_REQUIRED = 0x00000040,
      ES_CONTINUOUS = 0x80000000,
      ES_DISPLAY_REQUIRED = 0x00000002,
      ES_SYSTEM_REQUIRED = 0x00000001
    }

    /// <summary>
    /// Prevents the system from entering sleep or turning off the display while the thread is running.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

    /// <summary>
    /// Prevents the system from using sleep standby mode.
    /// </summary>
    public static void PreventSystemStandbyMode() {
      // ES_CONTINUOUS keeps this in effect until the next call that passes ES_CONTINUOUS.
      // ES_DISPLAY_REQUIRED is not set, so the display may still turn off.
      SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS | EXECUTION_STATE.ES_SYSTEM_REQUIRED);
    }
  }
}
