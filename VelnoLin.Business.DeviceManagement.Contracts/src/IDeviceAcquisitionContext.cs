using System;
using System.Windows;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// One acquisition run of a device that brings its own view: the view is shown embedded in the
    /// exposure screen while <see cref="DoScan"/> runs; disposing ends the run.
    /// </summary>
    public interface IDeviceAcquisitionContext : IDisposable
    {
        /// <summary>The device's view of this acquisition.</summary>
        FrameworkElement View { get; }

        /// <summary>Raised when the user asks to leave the acquisition from the device's view.</summary>
        event Action GoBack;

        /// <summary>Starts the acquisition.</summary>
        void DoScan();
    }
}
