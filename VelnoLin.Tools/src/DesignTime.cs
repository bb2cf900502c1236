using System;
using System.ComponentModel;
using System.Diagnostics;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Tells whether the code runs inside a designer (Visual Studio's or Blend's XAML designer) instead of the
    /// application; views and models skip their run-time registrations there.
    /// </summary>
    public static class DesignTime
    {
        private static readonly Lazy<bool> _isInDesignMode = new Lazy<bool>(DetectDesignMode);

        public static bool IsInDesignMode => _isInDesignMode.Value;

        private static bool DetectDesignMode()
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return true;

            // The XAML designers host the views in processes of their own.
            var processName = Process.GetCurrentProcess().ProcessName;
            return string.Equals(processName, "devenv", StringComparison.OrdinalIgnoreCase)
                   || string.Equals(processName, "XDesProc", StringComparison.OrdinalIgnoreCase)
                   || string.Equals(processName, "Blend", StringComparison.OrdinalIgnoreCase);
        }
    }
}
