/*
 * Counts requests for hardware rendering under a lock and sets the process-wide WPF render mode
 * from that count, unless configuration already enables hardware acceleration.
 */
using System.Windows.Interop;
using System.Windows.Media;
using Evvovik.Presentation.MediaManagement.Configuration;

namespace Evvovik.Presentation.MediaManagement
{
    internal static class RenderModeSwitcher
    {
        private static readonly object _switchLock = new object();
        /// <summary>
        /// Starts at zero, and Default is chosen while it is zero or above; for example, a remove
        /// without a prior add gives -1 and SoftwareOnly.
        /// </summary>
        private static int _switchCounter;

        public static void AddEnableHardwareRenderingTocken()
        {
            lock (_switchLock)
            {
                _switchCounter++;
                UpdateState();
            }
        }

        public static void RemoveEnableHardwareRenderingTocken()
        {
            lock (_switchLock)
            {
                _switchCounter--;
                UpdateState();
            }
        }

        private static void UpdateState()
        {
            // When this is set, the render mode is left untouched whatever the count is.
            if (MediaManagementConfiguration.IsHardwareAccelerationEnabled)
            {
                return;
            }

            RenderOptions.ProcessRenderMode = _switchCounter >= 0 ? RenderMode.Default : RenderMode.SoftwareOnly;
        }
    }
}
