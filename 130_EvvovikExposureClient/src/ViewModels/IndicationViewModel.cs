using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Exposure.Client.ViewModels
{
    /// <summary>
    /// What the indication view of a legacy device is started with: the patient, the accepted order, the
    /// device, and the call that starts the acquisition once the indication is confirmed.
    /// </summary>
    public sealed class IndicationViewModelInitializationData
    {
        public IndicationViewModelInitializationData(IPatientModel patient, IAcceptedOrderSource acceptedOrderSource, IDeviceModelEx selectedDevice, Action<IDeviceModelEx, IAcceptedOrderSource> startAcquisition)
        {
            Patient = patient;
            AcceptedOrderSource = acceptedOrderSource ?? throw new ArgumentNullException(nameof(acceptedOrderSource));
            SelectedDevice = selectedDevice ?? throw new ArgumentNullException(nameof(selectedDevice));
            StartAcquisition = startAcquisition ?? throw new ArgumentNullException(nameof(startAcquisition));
        }

        public IPatientModel Patient { get; }

        public IAcceptedOrderSource AcceptedOrderSource { get; }

        public IDeviceModelEx SelectedDevice { get; }

        public Action<IDeviceModelEx, IAcceptedOrderSource> StartAcquisition { get; }
    }

    /// <summary>
    /// The indication step of a legacy device: the user picks the program (a media kind the device
    /// supports) and fills in the indication; confirming writes both into the order and starts the
    /// acquisition. The order's values from before are kept on the order (<see cref="OrderRestoreInfo"/>),
    /// so a cancelled acquisition can put them back.
    /// </summary>
    public sealed class IndicationViewModel : NotifyPropertyChangedBase, IDisposable
    {
        private readonly IOrderManager _orderManager;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly ILogger _logger;
        private IndicationViewModelInitializationData _data;
        private ItemDescriptor<IMediaBaseDescriptorModel> _selectedIndication;
        private bool _isDataLoaded;
        private bool _isAcquisitionStarted;
        private bool _isDisposed;

        public IndicationViewModel(RealIndicationViewModel realIndicationViewModel, IOrderManager orderManager, IUIDispatcherContext dispatcherContext, ILoggerService loggerService)
        {
            RealIndicationViewModel = realIndicationViewModel ?? throw new ArgumentNullException(nameof(realIndicationViewModel));
            _orderManager = orderManager ?? throw new ArgumentNullException(nameof(orderManager));
            _dispatcherContext = dispatcherContext ?? throw new ArgumentNullException(nameof(dispatcherContext));
            _logger = loggerService.GetLogger(GetType());
            Indications = new ObservableCollection<ItemDescriptor<IMediaBaseDescriptorModel>>();
            AcquisitionReadinessCommand = new OwsUICommand(PerformAcquisitionReadiness, CanPerformAcquisitionReadiness);
        }

        /// <summary>The indication details (doctor, technician, reason, regions).</summary>
        public RealIndicationViewModel RealIndicationViewModel { get; }

        /// <summary>The programs the device offers.</summary>
        public ObservableCollection<ItemDescriptor<IMediaBaseDescriptorModel>> Indications { get; }

        public ItemDescriptor<IMediaBaseDescriptorModel> SelectedIndication
        {
            get => _selectedIndication;
            set
            {
                if (CompareSetRaiseProperty(ref _selectedIndication, value, () => SelectedIndication))
                {
                    RealIndicationViewModel.SetSelectedProgram(value);
                    AcquisitionReadinessCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>True once the programs and the order's indication are loaded.</summary>
        public bool IsDataLoaded
        {
            get => _isDataLoaded;
            private set
            {
                if (CompareSetRaiseProperty(ref _isDataLoaded, value, () => IsDataLoaded))
                {
                    AcquisitionReadinessCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Confirms the indication and starts the acquisition.</summary>
        public IOwsUICommand AcquisitionReadinessCommand { get; }

        /// <summary>
        /// Loads the device's programs (the order's kind of media preselected, else the device's default)
        /// and the order's indication. The loading is queued on the UI thread, so it runs after the caller has
        /// set up the view; <see cref="IsDataLoaded"/> turns true when it is done. With
        /// <paramref name="autoAccept"/> the acquisition starts as soon as the data is loaded.
        /// </summary>
        public void Init(IndicationViewModelInitializationData data, bool autoAccept)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
            _isAcquisitionStarted = false;
            IsDataLoaded = false;

            _dispatcherContext.BeginInvoke(() => LoadData(data, autoAccept));
        }

        private void LoadData(IndicationViewModelInitializationData data, bool autoAccept)
        {
            if (_isDisposed || !ReferenceEquals(data, _data))
            {
                return;
            }

            var order = data.AcceptedOrderSource.OrderModel;
            Indications.Clear();
            foreach (var descriptor in data.SelectedDevice.GetSupportedMedia() ?? Enumerable.Empty<IMediaBaseDescriptorModel>())
            {
                Indications.Add(new ItemDescriptor<IMediaBaseDescriptorModel>(descriptor, null, GetShortName(descriptor), GetVerboseName(descriptor), null));
            }

            var preselectedName = order.OrderMediaType?.LogicalName ?? data.SelectedDevice.GetDefaultMedia()?.LogicalName;
            RealIndicationViewModel.Init(data.Patient, order);
            SelectedIndication = Indications.FirstOrDefault(item => item.Item.LogicalName == preselectedName) ?? Indications.FirstOrDefault();

            IsDataLoaded = true;

            if (autoAccept && AcquisitionReadinessCommand.CanExecute(null))
            {
                AcquisitionReadinessCommand.Execute(null);
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            IsDataLoaded = false;
            Indications.Clear();
        }

        private bool CanPerformAcquisitionReadiness()
        {
            return !_isDisposed && IsDataLoaded && !_isAcquisitionStarted && SelectedIndication != null;
        }

        /// <summary>
        /// Runs from the next button and from a double-click (which does not ask CanExecute first), so the
        /// conditions are checked here again.
        /// </summary>
        private void PerformAcquisitionReadiness()
        {
            if (!CanPerformAcquisitionReadiness())
            {
                return;
            }

            _isAcquisitionStarted = true;
            AcquisitionReadinessCommand.RaiseCanExecuteChanged();

            var order = _data.AcceptedOrderSource.OrderModel;
            KeepInitialOrderValues(order);
            ApplyIndication(order);
            _orderManager.SaveOrder(order);

            _logger.Info($"[AcquisitionReadiness] Starting acquisition of {order.OrderMediaType?.LogicalName}.");
            _data.StartAcquisition(_data.SelectedDevice, _data.AcceptedOrderSource);
        }

        private static void KeepInitialOrderValues(IOrderModel order)
        {
            // The values from before the first indication are kept; a second confirmation keeps those.
            if (!(order is IMixinHost mixedOrder) || mixedOrder.Mixin().Has<OrderRestoreInfo>())
            {
                return;
            }

            mixedOrder.Mixin().Set(new OrderRestoreInfo
            {
                OrderMediaType = order.OrderMediaType,
                IndicatingDoctor = order.IndicatingDoctor,
                RadiologyTech = (order as IAccessRadiologyTech)?.RadiologyTech,
                Reason = order.Reason,
                ClassicRegions = new ClassicRegionCollection(order.ClassicRegions ?? Enumerable.Empty<string>()),
                Patient = order.Patient,
            });
        }

        private void ApplyIndication(IOrderModel order)
        {
            var indication = RealIndicationViewModel;
            order.OrderMediaType = SelectedIndication.Item;
            order.IndicatingDoctor = indication.IndicatingDoctor;
            if (order is IAccessRadiologyTech accessRadiologyTech)
            {
                accessRadiologyTech.RadiologyTech = indication.RadiologyTech;
            }

            order.ClassicRegions = ((IEnumerable<IAnatomicRegion>)indication.AnatomicRegions ?? Enumerable.Empty<IAnatomicRegion>()).ToClassicRegionCollection();
            order.Reason = indication.Indication;

            if (order.Patient != null)
            {
                order.Patient.IsPatientPregnant = indication.IsPregnant;
            }
        }

        private static string GetShortName(IMediaBaseDescriptorModel descriptor)
        {
            return GetLocalization(descriptor)?.ShortName ?? descriptor.LogicalName;
        }

        private static string GetVerboseName(IMediaBaseDescriptorModel descriptor)
        {
            return GetLocalization(descriptor)?.VerboseName ?? string.Empty;
        }

        private static MediaDescriptorLocalization GetLocalization(IMediaBaseDescriptorModel descriptor)
        {
            var localizations = descriptor.DescriptorLocalizations;
            if (localizations == null || localizations.Count == 0)
            {
                return null;
            }

            var culture = CultureInfo.CurrentUICulture;
            return localizations.TryGetValue(culture.Name, out var exact) ? exact
                 : localizations.TryGetValue(culture.TwoLetterISOLanguageName, out var language) ? language
                 : localizations.Values.FirstOrDefault();
        }
    }
}
