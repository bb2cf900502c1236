using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Api.Common.V2.Device;
using Evvovik.Api.Common.V2.Internal.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.Device
{
    /// <summary>
    /// What a device model of an add-on takes from the container.
    /// </summary>
    internal class WrappingDeviceModelDiArgs
    {
        public WrappingDeviceModelDiArgs(IMediaBaseDescriptorManager mediaBaseDescriptorManager)
        {
            MediaBaseDescriptorManager = mediaBaseDescriptorManager ?? throw new ArgumentNullException(nameof(mediaBaseDescriptorManager));
        }

        public IMediaBaseDescriptorManager MediaBaseDescriptorManager { get; }
    }

    /// <summary>
    /// A device of an add-on as the station's device manager lists it: its name, location and default medium come
    /// from the registration, and an acquisition runs in the add-on's acquisition context and view.
    /// </summary>
    internal class WrappingDeviceModel : IDeviceModelWithView, IDevice
    {
        private readonly DeviceRegistration _registration;
        private readonly WrappingDeviceModelDiArgs _args;
        private readonly Action<WrappingDeviceModel> _unregister;

        public WrappingDeviceModel(DeviceRegistration registration, WrappingDeviceModelDiArgs args, Action<WrappingDeviceModel> unregister)
        {
            _registration = registration ?? throw new ArgumentNullException(nameof(registration));
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _unregister = unregister;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name => _registration.Name;

        public string Location => _registration.Location;

        public bool IsXRayDevice => GetDefaultMedia()?.IsXRay ?? false;

        /// <summary>The add-on's acquisition view is embedded beside the program's controls.</summary>
        public bool UseWholeSpaceForAcquisitionView => false;

        public DeviceStatus CurrentState { get; } = new DeviceStatus(DeviceState.Ok);

        /// <summary>Add-on devices count no items.</summary>
        public int? ItemCount => null;

        public bool CheckAvailability(IOrderModel orderModel)
        {
            var descriptor = orderModel?.OrderMediaType ?? GetDefaultMedia();
            return _registration.CheckAvailability(new AcquisitionType(descriptor?.ClassicTakeType));
        }

        /// <summary>Add-on devices run their standard program only.</summary>
        public bool SupportsScanMode(ScanMode scanMode)
        {
            return scanMode == ScanMode.Standard;
        }

        public IEnumerable<IMediaBaseDescriptorModel> GetSupportedMedia()
        {
            var defaultMedia = GetDefaultMedia();
            return defaultMedia == null ? new IMediaBaseDescriptorModel[0] : new[] { defaultMedia };
        }

        public IMediaBaseDescriptorModel GetDefaultMedia()
        {
            return _args.MediaBaseDescriptorManager.TryGetByLogicalName(_registration.DefaultMediaDescriptorLogicalName);
        }

        /// <summary>
        /// The space in megabytes the add-on asks for the acquisition type of the medium.
        /// </summary>
        public int GetRequiredSpace(string mediaDescriptorLogicalName)
        {
            var descriptor = _args.MediaBaseDescriptorManager.TryGetByLogicalName(mediaDescriptorLogicalName);
            var size = _registration.GetRequiredSpace(new AcquisitionType(descriptor?.ClassicTakeType));
            return (int)Math.Ceiling(size.TotalKiloBytes / 1024.0);
        }

        public IDeviceAcquisitionContext CreateContext(IOrderModel order, IPatientModel patient)
        {
            return new WrappingAcquisitionContext(_registration, new OrderSummary(order, patient));
        }

        /// <summary>
        /// A viewset position is acquired like a single order: the add-on gets the order of the viewset.
        /// </summary>
        public IDeviceAcquisitionContext CreateViewsetContext(IOrderModel order, IPatientModel patient, IScanModel viewsetScan, int orderPosition)
        {
            return CreateContext(order, patient);
        }

        public void Unregister()
        {
            _unregister?.Invoke(this);
        }

        /// <summary>
        /// The add-on's acquisition context with its view; the program goes back when an acquisition ends.
        /// </summary>
        private sealed class WrappingAcquisitionContext : IDeviceAcquisitionContext
        {
            private readonly AcquisitionScope _scope;
            private bool _wasInProgress;

            public WrappingAcquisitionContext(DeviceRegistration registration, OrderSummary orderSummary)
            {
                _scope = new AcquisitionScope(registration);
                _scope.CreateInnerContext(orderSummary);
                _scope.Context.OnIsAcquisitionInProgressChanged += OnIsAcquisitionInProgressChanged;
            }

            public FrameworkElement View => _scope.View;

            public event Action GoBack;

            public void DoScan()
            {
                _scope.Context.UnhideAcquisitionView();
            }

            private void OnIsAcquisitionInProgressChanged()
            {
                var inProgress = _scope.Context.IsAcquisitionInProgress;
                if (_wasInProgress && !inProgress)
                {
                    GoBack?.Invoke();
                }

                _wasInProgress = inProgress;
            }

            public void Dispose()
            {
                _scope.Context.OnIsAcquisitionInProgressChanged -= OnIsAcquisitionInProgressChanged;
                _scope.Dispose();
            }
        }
    }

    /// <summary>
    /// Registers add-on devices with the station's device manager.
    /// </summary>
    internal class DeviceRegistrar : IDeviceRegistrar
    {
        private readonly IDeviceManager _deviceManager;
        private readonly WrappingDeviceModelDiArgs _args;

        public DeviceRegistrar(IDeviceManager deviceManager, WrappingDeviceModelDiArgs args)
        {
            _deviceManager = deviceManager ?? throw new ArgumentNullException(nameof(deviceManager));
            _args = args ?? throw new ArgumentNullException(nameof(args));
        }

        public IDevice RegisterDeviceModel<TContext>(DeviceRegistration<TContext> deviceRegistration)
            where TContext : IAcquisitionContext
        {
            var deviceModel = new WrappingDeviceModel(deviceRegistration, _args, _deviceManager.UnregisterDevice);
            _deviceManager.RegisterDevice(deviceModel);
            return deviceModel;
        }
    }
}
