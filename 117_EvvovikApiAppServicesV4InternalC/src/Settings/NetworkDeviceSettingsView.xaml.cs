/*
 * Shows a list of network devices taken from the device manager. When a device's command fires,
 * the control replaces its own content with a web browser showing that device's settings page. The
 * list is built in the constructor and rebuilt whenever a device-list-updated notification
 * arrives, with the rebuild queued on the UI thread. Dispose releases the current browser
 * controller and the notification registration.
 */
namespace Evvovik.Api.AppServices.V4.Internal.ClientModule.Settings
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using VelnoLin.Business.DeviceManagement.Contracts;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using Evvovik.Api.AppServices.V4.Internal.ClientModule.WebView;
    using Evvovik.Api.AppServices.V4.Types.Device;
    using Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts;

    public partial class NetworkDeviceSettingsView : UserControl, IDisposable
    {
        private readonly IDeviceManager _deviceManager;

        private readonly IDisposable _notificationLease;

        private WebBrowserController _currentHtmlController;

        private ILoggerService _loggerService;

        private readonly IKeyboardCommandDispatcher _keyboardCommandDispatcher;

        private readonly IOwsEventAggregator _eventAggregator;

        public NetworkDeviceSettingsView(ILoggerService loggerService, IDeviceManager deviceManager, IKeyboardCommandDispatcher keyboardCommandDispatcher, VelnoLin.Services.NotificationService.Contracts.INotificationReceiver notificationReceiver, IOwsEventAggregator eventAggregator)
        {
            _deviceManager = deviceManager;
            _loggerService = loggerService;
            _keyboardCommandDispatcher = keyboardCommandDispatcher;
            _eventAggregator = eventAggregator;
            // BeginInvoke queues the refresh on this control's dispatcher, so the
            // ObservableCollection is only changed on that thread; the returned lease is released
            // in Dispose.
            _notificationLease = notificationReceiver.RegisterFor<DeviceListUpdatedNotification>(message => this.Dispatcher.BeginInvoke(new Action(RefreshDeviceList)));

            this.Devices = new ObservableCollection<SettingsDeviceViewModel>();
            // Devices is filled before InitializeComponent, so the collection already holds items
            // when the XAML loads.
            this.RefreshDeviceList();
            this.InitializeComponent();
        }

        public ObservableCollection<SettingsDeviceViewModel> Devices { get; private set; }

        private void RefreshDeviceList()
        {
            var newDevices = _deviceManager.ExistingDeviceModels
                .OfType<NetworkDeviceModel>()
                .Select(networkDeviceModel => new SettingsDeviceViewModel(networkDeviceModel, this.ShowUrl))
                .ToList();

            // The new view models are built before Clear, so the collection is empty only between
            // these two calls.
            this.Devices.Clear();
            this.Devices.AddRange(newDevices);
        }

        private void ShowUrl(Uri uri)
        {
            // Disposing here releases any previous browser controller before a new one is created.
            // It also releases the notification lease, so no further device-list refreshes are
            // queued after this point.
            this.Dispose();

            _currentHtmlController = new WebBrowserController(_loggerService, _keyboardCommandDispatcher, _eventAggregator);
            _currentHtmlController.NavigateTo(uri.ToString());

            // Assigning Content replaces the device list with the browser view; nothing in this
            // class restores the list.
            this.Content = _currentHtmlController.View;
        }

        public void Dispose()
        {
            _currentHtmlController?.Dispose();
            _notificationLease.Dispose();
        }
    }
}
