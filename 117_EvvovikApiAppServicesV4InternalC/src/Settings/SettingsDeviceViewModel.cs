/*
 * Wraps a network device model for display, exposing its name and preview image. It also holds a
 * command that passes the device's settings URL to a callback supplied by the view, and that
 * command can execute only while the URL is non-null.
 */
namespace Evvovik.Api.AppServices.V4.Internal.ClientModule.Settings
{
    using System;
    using System.Windows.Input;
    using VelnoLin.Business.DeviceManagement.Contracts;
    using VelnoLin.Presentation.Common.Commands;

    public class SettingsDeviceViewModel
    {
        private readonly NetworkDeviceModel _networkDevice;

        internal SettingsDeviceViewModel(NetworkDeviceModel networkDevice, Action<Uri> showUrl)
        {
            _networkDevice = networkDevice;

            this.ShowSettingsViewCommand = BuildShowUrlUICommand(networkDevice, showUrl);
        }

        private static OwsUICommand BuildShowUrlUICommand(NetworkDeviceModel networkDevice, Action<Uri> showUrl)
        {
            // Both lambdas read SettingsViewUrl when called, not at construction; a null callback
            // makes execution do nothing.
            return new OwsUICommand(() => showUrl?.Invoke(networkDevice.SettingsViewUrl), () => networkDevice.SettingsViewUrl != null);
        }

        public string DisplayName => _networkDevice.Name;

        public ICommand ShowSettingsViewCommand { get; }

        public Uri Icon => _networkDevice.PreviewImage;
    }
}
