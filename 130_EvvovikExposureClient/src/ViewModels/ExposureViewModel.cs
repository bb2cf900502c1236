using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Client.OrderSource;
using Evvovik.Exposure.Client.Views;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using Evvovik.Sidexis.Business.Common.Device;

namespace Evvovik.Exposure.Client.ViewModels
{
    /// <summary>
    /// The device selection: lists the devices and the orders that can be acquired for the registered
    /// patient; choosing a device hands it with the selected order to the selection callback. A device is
    /// enabled only when it can execute the selected order.
    /// </summary>
    public sealed class ExposureViewModel : NotifyPropertyChangedBase, IDisposable
    {
        private readonly IDeviceManager _deviceManager;
        private readonly ILayoutManager _layoutManager;
        private readonly IHelpManager _helpManager;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILoggerService _loggerService;
        private readonly ILogger _logger;
        private Action<IDeviceModel, IScheduledOrderSource> _selectDevice;
        private IScheduledOrderSource _selectedOrder;
        private IPatientModel _patient;
        private LayoutableView _view;
        private DeviceManagerContext _deviceStatusContext;
        private bool _isFmxDeviceSelection;
        private bool _isDisposed;

        public ExposureViewModel(IDeviceManager deviceManager, ILayoutManager layoutManager, IHelpManager helpManager, IUIDispatcherContext dispatcherContext,
                                 IOwsEventAggregator eventAggregator, ILoggerService loggerService)
        {
            _deviceManager = deviceManager;
            _layoutManager = layoutManager;
            _helpManager = helpManager;
            _dispatcherContext = dispatcherContext;
            _eventAggregator = eventAggregator;
            _loggerService = loggerService;
            _logger = loggerService.GetLogger(GetType());
            Devices = new ObservableCollection<DeviceViewModel>();
            Orders = new ObservableCollection<IScheduledOrderSource>();
            SelectDeviceCommand = new OwsUICommand<DeviceViewModel>(SelectDevice, device => device != null && ShouldBeEnabled(device.Model));
        }

        public ObservableCollection<DeviceViewModel> Devices { get; }

        /// <summary>The orders to choose from (the given order and the continuing order, if any).</summary>
        public ObservableCollection<IScheduledOrderSource> Orders { get; }

        public IScheduledOrderSource SelectedOrder
        {
            get => _selectedOrder;
            set
            {
                if (CompareSetRaiseProperty(ref _selectedOrder, value, () => SelectedOrder))
                {
                    SelectDeviceCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>True if no patient is registered (nothing can be acquired).</summary>
        public bool IsPatientMissing => _patient == null;

        public IOwsUICommand<DeviceViewModel> SelectDeviceCommand { get; }

        /// <summary>
        /// Fills the lists and shows the selection. With <paramref name="isDeviceStatusQueryingAllowed"/> the
        /// network devices are queried (their managers kept open) while the selection is shown.
        /// </summary>
        internal Task Init(IPatientModel patient, IScheduledOrderSource scheduledOrderSource, Action<IDeviceModel, IScheduledOrderSource> selectDevice,
                           bool isFmxDeviceSelection, ContinuingOrderSource continuingOrderSource, bool isDeviceStatusQueryingAllowed)
        {
            _selectDevice = selectDevice ?? throw new ArgumentNullException(nameof(selectDevice));
            _patient = patient;
            _isFmxDeviceSelection = isFmxDeviceSelection;

            // Runs on the caller's thread: the caller may wait for the returned task on the UI thread, so nothing
            // here may wait for that thread (the dispatcher call runs inline there).
            if (isDeviceStatusQueryingAllowed)
            {
                _deviceStatusContext = new DeviceManagerContext(_deviceManager);
            }

            var devices = _deviceManager.ExistingDeviceModels.ToList();

            _dispatcherContext.Invoke(() =>
            {
                if (_isDisposed)
                {
                    return;
                }

                Devices.Clear();
                foreach (var device in devices)
                {
                    Devices.Add(new DeviceViewModel(_loggerService, device));
                }

                Orders.Clear();
                if (scheduledOrderSource != null)
                {
                    Orders.Add(scheduledOrderSource);
                }

                // The continuing order is offered only for a normal selection; an FMX selection continues its own order.
                if (!isFmxDeviceSelection && continuingOrderSource != null && !ReferenceEquals(continuingOrderSource, scheduledOrderSource))
                {
                    Orders.Add(continuingOrderSource);
                }

                SelectedOrder = Orders.FirstOrDefault();
                RaisePropertyChanged(nameof(IsPatientMissing));

                var view = new ExposureView();
                view.InitializeComponent();
                view.DataContext = this;
                _view = new LayoutableView(view, ContextCategory.Imaging, _helpManager, typeof(ExposureView).FullName);
                _layoutManager.RegisterView(_view);
                _logger.Info($"Device selection shows {Devices.Count} devices, {Orders.Count} orders.");
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// A device can be chosen for an X-ray acquisition if a patient is registered and the device can
        /// execute the selected order (any order when none is selected; only X-ray devices for an FMX order).
        /// </summary>
        public bool ShouldBeEnabled(IDeviceModel device)
        {
            if (device == null || _patient == null)
            {
                return false;
            }

            if (_isFmxDeviceSelection && !device.IsXRayDevice)
            {
                return false;
            }

            var order = SelectedOrder;
            if (order == null)
            {
                return device.CheckAvailability(null);
            }

            return order.CanBeUsedWith(device) && device.CheckAvailability(order.OrderModel);
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _deviceStatusContext?.Dispose();
            _deviceStatusContext = null;

            if (_view != null)
            {
                _layoutManager.TryUnregisterView(_view);
                (_view.View as IDisposable)?.Dispose();
                _view = null;
            }

            foreach (var device in Devices)
            {
                device.Dispose();
            }

            Devices.Clear();
        }

        private void SelectDevice(DeviceViewModel device)
        {
            if (_isDisposed || device == null || !ShouldBeEnabled(device.Model))
            {
                return;
            }

            _selectDevice(device.Model, SelectedOrder);
        }
    }
}
