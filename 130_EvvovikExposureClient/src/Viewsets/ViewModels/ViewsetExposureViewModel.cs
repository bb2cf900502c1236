using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Client.Viewsets.Views;
using Evvovik.Exposure.Common.Viewsets;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;

namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
    /// <summary>
    /// Acquires a viewset (FMX) with a legacy device, one box after the other in the boxes' order: the
    /// box being acquired is the selected one; each finished acquisition moves on to the next box, and
    /// after the last box the exposure is finished and the viewset is shown. Cancelling an acquisition
    /// goes back to the indication.
    /// </summary>
    public sealed class ViewsetExposureViewModel : NotifyPropertyChangedBase, IDisposable
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IHelpManager _helpManager;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly ILogger _logger;

        private Action _goBack;
        private Action<IScanModel> _displayAction;
        private IInProgressOrderSource _inProgressOrderSource;
        private IDeviceModelEx _device;
        private IPatientModel _patient;
        private IScanModel _viewsetScan;
        /// <summary>
        /// Item1 is a box's order position, Item2 its item. The list starts empty, not null, so
        /// lookups before Init find nothing instead of throwing.
        /// </summary>
        private IReadOnlyList<Tuple<int, IInstanceItemViewModel>> _boxes = new List<Tuple<int, IInstanceItemViewModel>>();
        private IInstanceViewModel _instance;
        private LayoutableView _view;
        private bool _isAcquiring;
        private bool _isFinished;
        private bool _isDisposed;

        public ViewsetExposureViewModel(ILayoutManager layoutManager, IHelpManager helpManager, IViewsetRepository viewsetRepository, IViewsetQueryService viewsetQueryService,
                                        IUIDispatcherContext dispatcherContext, ILoggerService loggerService)
        {
            _layoutManager = layoutManager;
            _helpManager = helpManager;
            _viewsetRepository = viewsetRepository;
            _viewsetQueryService = viewsetQueryService;
            _dispatcherContext = dispatcherContext;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>The viewset being acquired.</summary>
        public IInstanceViewModel Instance
        {
            get => _instance;
            private set => CompareSetRaiseProperty(ref _instance, value, () => Instance);
        }

        /// <summary>True while the device acquires a box.</summary>
        public bool IsAcquiring
        {
            get => _isAcquiring;
            private set => CompareSetRaiseProperty(ref _isAcquiring, value, () => IsAcquiring);
        }

        /// <summary>
        /// Starts with the box at <paramref name="orderPosition"/> (the first box if there is none). Without
        /// a <paramref name="viewsetScan"/> a new viewset is acquired from the template of the order's kind of media.
        /// </summary>
        public void Init(Action goBack, IScanModel viewsetScan, Action<IScanModel> displayAction, IInProgressOrderSource inProgressOrderSource,
                         IDeviceModelEx selectedDevice, IPatientModel patient, int orderPosition)
        {
            _goBack = goBack ?? throw new ArgumentNullException(nameof(goBack));
            _displayAction = displayAction ?? throw new ArgumentNullException(nameof(displayAction));
            _inProgressOrderSource = inProgressOrderSource ?? throw new ArgumentNullException(nameof(inProgressOrderSource));
            _device = selectedDevice ?? throw new ArgumentNullException(nameof(selectedDevice));
            // Patient and scan may be null; the other arguments are required.
            _patient = patient;
            _viewsetScan = viewsetScan;

            var order = inProgressOrderSource.OrderModel;
            var viewset = viewsetScan != null
                              ? _viewsetRepository.LoadMetadata(viewsetScan)
                              : ToViewset(_viewsetQueryService.TryGetViewsetTemplateWithLogicalName(order.OrderMediaType?.LogicalName));
            // Throwing here guarantees at least one box, so _boxes[0] below always exists.
            if (viewset?.ViewBoxes == null || viewset.ViewBoxes.Count == 0)
            {
                throw new InvalidOperationException($"No viewset layout for the order {order.Guid}.");
            }

            var totalSize = viewset.TotalSize.TransformSize();
            // Sorted by order position; the next box is the first one with a greater position.
            // With positions 1, 2, 2, 3, finishing the first 2 moves on to 3, so the second 2 is
            // only acquired by a double-click.
            _boxes = viewset.ViewBoxes
                            .OrderBy(box => box.OrderPosition)
                            .Select(box => Tuple.Create(box.OrderPosition, (IInstanceItemViewModel)CreateItem(box, totalSize)))
                            .ToList();

            Instance = new InstanceViewModel(viewset.AssociatedMediaDescriptorName, totalSize, _boxes.Select(box => box.Item2).ToList(), null);
            // A position matching no box starts at the first one, e.g. 0 with positions 1 to 4.
            Instance.SelectedViewsetItem = (_boxes.FirstOrDefault(box => box.Item1 == orderPosition) ?? _boxes[0]).Item2;

            _view = new LayoutableView(new ViewsetExposureView(this), ContextCategory.Imaging, _helpManager, typeof(ViewsetExposureView).FullName);
            _layoutManager.RegisterView(_view);

            AcquireSelectedItem();
        }

        /// <summary>
        /// A double-click on the selected box acquires it (again), unless an acquisition runs.
        /// </summary>
        public void PerformDoubleClick()
        {
            AcquireSelectedItem();
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            if (_view != null)
            {
                _layoutManager.TryUnregisterView(_view);
                _view = null;
            }
        }

        private void AcquireSelectedItem()
        {
            // IsAcquiring is set before the device call. Together with this guard, it keeps a
            // double-click from starting a second scan, as it does after finishing or disposing.
            if (_isDisposed || _isFinished || IsAcquiring || Instance?.SelectedViewsetItem == null)
            {
                return;
            }

            IsAcquiring = true;
            _device.DoScanWithCallbacks(_inProgressOrderSource.OrderModel, _patient, OnAcquisitionFinished, OnAcquisitionCancelled, true);
        }

        private void OnAcquisitionFinished(IList<Tuple<IMediaBaseModel, Guid>> acquired, string proposedWorkspaceType)
        {
            // The device callbacks are handed to the UI dispatcher before the bound properties
            // change.
            _dispatcherContext.Invoke(() =>
            {
                // Cleared before the disposed check, so a late callback still resets the flag.
                IsAcquiring = false;
                if (_isDisposed)
                {
                    return;
                }

                // A new viewset is stored by the device with the first image; from then on it is the order's.
                _viewsetScan = _viewsetScan ?? _viewsetQueryService.TryGetViewsetScanModel(_inProgressOrderSource.OrderModel);

                // If the selection is not one of the boxes, current and next are null. A non-empty
                // result then finishes the exposure.
                var current = _boxes.FirstOrDefault(box => box.Item2 == Instance.SelectedViewsetItem);
                var next = current == null ? null : _boxes.FirstOrDefault(box => box.Item1 > current.Item1);
                // Moves on only when images came back. With positions 1 to 3, finishing box 3 has
                // no next box and ends the exposure.
                if (next != null && acquired != null && acquired.Count > 0)
                {
                    Instance.SelectedViewsetItem = next.Item2;
                    AcquireSelectedItem();
                    return;
                }

                if (acquired == null || acquired.Count == 0)
                {
                    // Nothing came back: the box stays selected, so the user can acquire it again.
                    _logger.Info("[OnAcquisitionFinished] No image acquired for the selected box.");
                    return;
                }

                Finish();
            });
        }

        private void OnAcquisitionCancelled(IOrderModel order)
        {
            _dispatcherContext.Invoke(() =>
            {
                IsAcquiring = false;
                // A cancel arriving after Finish does not abort the finished order.
                if (_isDisposed || _isFinished)
                {
                    return;
                }

                _inProgressOrderSource.AbortExposure();
                _goBack();
            });
        }

        private void Finish()
        {
            // Set first, so a later double-click or a late cancel does nothing.
            _isFinished = true;
            _inProgressOrderSource.FinishExposure();
            if (_viewsetScan != null)
            {
                _displayAction(_viewsetScan);
            }
            else
            {
                _logger.Warn("[Finish] The order has no viewset scan to show.");
            }
        }

        private InstanceItemViewModel CreateItem(ViewBoxDto box, System.Windows.Size totalSize)
        {
            // A box without a region gets none. The dental chart setting is read as each item is
            // created.
            var regions = string.IsNullOrEmpty(box.AnatomicRegion)
                              ? Enumerable.Empty<IAnatomicRegion>()
                              : (IEnumerable<IAnatomicRegion>)new[] { box.AnatomicRegion }.ToAnatomicRegions(SettingsAdapter.IsDentalChartFdi);
            return new InstanceItemViewModel(box.MediaDescriptorLogicalName, box.SensorRotation.TransformSensorOrientation(), box.Frame.TransformRectangle(),
                                             box.OrderPosition, box.AssociatedImageGuid, null, totalSize, regions, _dispatcherContext);
        }

        private static ViewsetDto ToViewset(ViewsetTemplateDto template)
        {
            // A null template gives a null viewset, which makes Init throw.
            return template == null
                       ? null
                       : new ViewsetDto { AssociatedMediaDescriptorName = template.AssociatedMediaDescriptorName, TotalSize = template.TotalSize, ViewBoxes = template.ViewBoxes };
        }
    }
}
