/*
 * Backs one placeholder element that can resume a stored viewset for its order position. It
 * mirrors its model's order position, size and position, and finds the scan that hosts the
 * viewset. CanResumeViewset is the shared gate: it checks the scan, the owning order's state and
 * the viewset template's last use, and as a side effect loads the viewset metadata into Viewset.
 * ResumeViewset reads that metadata after rerunning the gate. SetCursorAndToolbar uses the same
 * gate to switch the cursor and the double-click flag. ResumeViewset then takes a shared read lock
 * and hands the work to the order processor, showing a confirm message on failure.
 */
using System;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Policy;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model;
using VelnoLin.Resources;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Business.MediaDisplay;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.MediaDisplay
{
    public partial class PlaceholderViewModel : ViewModelBase<PlaceholderModel>, ILightDeskElementViewModel
    {
        private readonly IOrderDataService _orderDataService;
        /// <summary>
        /// Scan that hosts the viewset, set in ModelChanged; null when the hosting medium is
        /// missing or is not a scan, which makes CanResumeViewset return false.
        /// </summary>
        private IScanModel _viewsetScan;
        private string _cursorSign;
        private bool _isTooltipPlaceholderDoubleClickEnabled;
        private bool _isReadyForDrop;
        private int _zIndex;
        private string _toolTip;
        private string _disabledToolTip;
        private System.Windows.Media.ImageSource _previewImageSource;
        private readonly IOwsUICommand _resumeViewsetCommand;
        private readonly IOwsUICommand _setCursorAndToolbarCommand;
        private readonly ILogger _logger;
        private readonly ILocker _locker;
        private readonly IMediaManager _mediaManager;
        private readonly INotifyPropertyChangedTalkThroughListener _notifyPropertyChangedListener;
        private readonly IOrderProcessor _orderProcessor;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly IViewsetRepository _viewsetRepository;
        private readonly IConfirmMessageController _confirmMessageController;
        /// <summary>
        /// Filled by CanResumeViewset, not by ModelChanged, so it is only current right after that
        /// check has run.
        /// </summary>
        private ViewsetDto _viewset;

        public PlaceholderViewModel(IOrderDataService orderDataService,
            ILoggerService loggerService,
            ILocker locker,
            IMediaManager mediaManager,
            INotifyPropertyChangedTalkThroughListener npcListener,
            IOrderProcessor orderProcessor,
            IViewsetQueryService viewsetQueryService,
            IViewsetRepository viewsetRepository,
            IConfirmMessageController confirmMessageController)
        {
            _orderDataService = orderDataService;
            _logger = loggerService.GetLogger(GetType());
            _locker = locker;
            _mediaManager = mediaManager;
            _notifyPropertyChangedListener = npcListener;
            _orderProcessor = orderProcessor;
            _viewsetQueryService = viewsetQueryService;
            _viewsetRepository = viewsetRepository;
            _confirmMessageController = confirmMessageController;

            // Starting state is the arrow cursor with double-click disabled until
            // SetCursorAndToolbar finds that a resume is possible.
            _toolTip = Resources.Properties.Resources.FrameCloseCommandTooltip;
            _cursorSign = Cursors.Arrow.ToString();
            _isTooltipPlaceholderDoubleClickEnabled = false;
            // The can-execute predicate is CanResumeViewset, so every evaluation queries the order
            // data service, the viewset repository and the template query service.
            _resumeViewsetCommand = new OwsUICommand(ResumeViewset, CanResumeViewset);
            _setCursorAndToolbarCommand = new OwsUICommand(SetCursorAndToolbar);
        }

        public IScanModel ViewsetScan
        {
            get
            {
                return _viewsetScan;
            }
            protected set
            {
                // The setter is protected, so only ModelChanged here or a derived class replaces
                // the scan.
                base.CompareSetRaiseProperty(ref _viewsetScan, value, (Expression<Func<IScanModel>>)(() => ViewsetScan));
            }
        }

        /// <summary>
        /// Falls back to 0 when no model is attached.
        /// </summary>
        public int OrderPosition
        {
            get
            {
                var model = base.Model;
                return model == null ? 0 : model.OrderPosition;
            }
        }

        /// <summary>
        /// With no model, Width and Height report negative infinity, while X and Y report positive
        /// infinity.
        /// </summary>
        public double Width
        {
            get
            {
                var model = base.Model;
                if (model == null)
                    return double.NegativeInfinity;
                return model.Width;
            }
        }

        public double Height
        {
            get
            {
                var model = base.Model;
                return model == null ? double.NegativeInfinity : model.Height;
            }
        }

        public string CursorSign
        {
            get
            {
                return _cursorSign;
            }
            set
            {
                base.CompareSetRaiseProperty(ref _cursorSign, value, (Expression<Func<string>>)(() => CursorSign));
            }
        }

        public System.Windows.Media.ImageSource PreviewImageSource
        {
            get { return _previewImageSource; }
            set { base.CompareSetRaiseProperty(ref _previewImageSource, value, (Expression<Func<System.Windows.Media.ImageSource>>)(() => PreviewImageSource)); }
        }

        public bool IsTooltipPlaceholderDoubleClickEnabled
        {
            get
            {
                return _isTooltipPlaceholderDoubleClickEnabled;
            }
            set
            {
                base.CompareSetRaiseProperty(ref _isTooltipPlaceholderDoubleClickEnabled, value, () => IsTooltipPlaceholderDoubleClickEnabled);
            }
        }
        public IOwsUICommand ResumeViewsetCommand
        {
            get
            {
                return _resumeViewsetCommand;
            }
        }
        public IOwsUICommand SetCursorAndToolbarCommand
        {
            get
            {
                return _setCursorAndToolbarCommand;
            }
        }
        /// <summary>
        /// Positive infinity stands in for a position when no model is attached.
        /// </summary>
        public double X
        {
            get
            {
                var model = base.Model;
                if (model == null)
                    return double.PositiveInfinity;
                return model.X;
            }
        }

        public double Y
        {
            get
            {
                var model = base.Model;
                return model == null ? double.PositiveInfinity : model.Y;
            }
        }

        public int ZIndex
        {
            get
            {
                return _zIndex;
            }
            set
            {
                base.CompareSetRaiseProperty(ref _zIndex, value, (Expression<Func<int>>)(() => ZIndex));
            }
        }

        public string ToolTip
        {
            get
            {
                return _toolTip;
            }
            set
            {
                base.CompareSetRaiseProperty(ref _toolTip, value, (Expression<Func<string>>)(() => ToolTip));
            }
        }

        public bool IsReadyForDrop
        {
            get
            {
                return _isReadyForDrop;
            }
            set
            {
                base.CompareSetRaiseProperty(ref _isReadyForDrop, value, (Expression<Func<bool>>)(() => IsReadyForDrop));
            }
        }

        public string DisabledToolTip
        {
            get
            {
                return _disabledToolTip;
            }
            set
            {
                base.CompareSetRaiseProperty(ref _disabledToolTip, value, (Expression<Func<string>>)(() => DisabledToolTip));
            }
        }

        /// <summary>
        /// The protected accessors expose the injected services, so derived classes and other parts
        /// of this partial class can use them.
        /// </summary>
        protected ILogger Logger
        {
            get
            {
                return _logger;
            }
        }

        protected ILocker Locker
        {
            get
            {
                return _locker;
            }
        }

        protected IMediaManager MediaManager
        {
            get
            {
                return _mediaManager;
            }
        }

        protected INotifyPropertyChangedTalkThroughListener NotifyPropertyChangedListener
        {
            get
            {
                return _notifyPropertyChangedListener;
            }
        }

        protected IOrderProcessor OrderProcessor
        {
            get
            {
                return _orderProcessor;
            }
        }

        protected IViewsetQueryService ViewsetQueryService
        {
            get
            {
                return _viewsetQueryService;
            }
        }

        protected IViewsetRepository ViewsetRepository
        {
            get
            {
                return _viewsetRepository;
            }
        }

        protected IConfirmMessageController ConfirmMessageController
        {
            get
            {
                return _confirmMessageController;
            }
        }

        /// <summary>
        /// Plain field setter that raises no change notification, because the value only carries
        /// metadata from the check to ResumeViewset.
        /// </summary>
        protected ViewsetDto Viewset
        {
            get
            {
                return _viewset;
            }
            set
            {
                _viewset = value;
            }
        }

        /// <summary>
        /// Rewires change forwarding to the new model and then looks up the scan that hosts the
        /// viewset.
        /// </summary>
        protected override void ModelChanged(PlaceholderModel oldModel, PlaceholderModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            // Detaching first stops changes on the old model from still being forwarded through
            // this view model.
            NotifyPropertyChangedListener.DetachAll();

            // A change of these five model properties is raised again as the property of the same
            // name here; the getters then read the new value from base.Model.
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.OrderPosition, this, me => me.OrderPosition);
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.Width, this, me => me.Width);
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.Height, this, me => me.Height);
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.X, this, me => me.X);
            NotifyPropertyChangedListener.AttachPassThrough(newModel, model => model.Y, this, me => me.Y);

            // If the hosting medium no longer exists, the scan is cleared and no lookup is tried.
            if (!MediaManager.DoesMediumExist(base.Model.ViewsetHostModelGuid))
            {
                ViewsetScan = null;
                return;
            }

            // The as cast yields null when the medium is not a scan model, which disables resuming
            // just as a missing medium does.
            ViewsetScan = (MediaManager.GetMediaModel<IMediaBaseModel>(base.Model.ViewsetHostModelGuid) as IScanModel);
        }

        /// <summary>
        /// Resume is allowed only for an existing scan whose order is finished or completed and
        /// whose creation time is not earlier than the template's last use. Example: a scan created
        /// at time 105 with the template last used at 100 gives true; a later use at 110 gives
        /// false.
        /// </summary>
        private bool CanResumeViewset()
        {
            try
            {
                var scanModel = ViewsetScan;
                if (scanModel == null)
                    return false;

                var orderModel = scanModel.TryGetOrderFromTree();
                var order = _orderDataService.GetByGuid(orderModel.Guid);
                // A missing order, or any state other than Finished or Completed, blocks resuming.
                if (order == null || (order.State != OrderState.Finished && order.State != OrderState.Completed))
                    return false;

                // The side effect stores the loaded metadata in Viewset, which ResumeViewset reads
                // for the view boxes.
                Viewset = (ViewsetDto)ViewsetRepository.LoadMetadata(scanModel);

                // The template is found by the viewset's associated media descriptor name; if none
                // is found the check returns false.
                ViewsetTemplateDto viewsetTemplate = ViewsetQueryService.TryGetViewsetTemplateWithLogicalName(Viewset.AssociatedMediaDescriptorName);
                return viewsetTemplate == null ? false : scanModel.CreationTimeStamp >= viewsetTemplate.LastUsageTimeStamp;
            }
            catch (Exception exception)
            {
                Logger.Warn("An exception occurred upon execution of the method CanResumeViewset.", exception);
                return false;
            }
        }

        private void ResumeViewset()
        {
            try
            {
                // Rerunning the check guards against a stale can-execute state and refreshes
                // Viewset; a false result throws into the general catch below and shows the
                // generic warning.
                if (!CanResumeViewset())
                {
                    throw new OwsInvalidOperationException("CanResumeViewset returned false. Despite this fact ResumeViewset has been called!");
                }

                // The shared read lock on the scan is requested with the patient's guid, before
                // the order processor is called.
                Locker.Acquire(new LockRequest(ViewsetScan.Guid, LockLevel.Read, LockType.Shared, ViewsetScan.RootNode.Patient.Guid));

                // Single needs exactly one view box at this placeholder's order position; none or
                // several throw into the general catch. The flag passed says whether that view box
                // already has an associated image, meaning a non-empty guid.
                OrderProcessor.ResumeViewsetSafe(ViewsetScan, OrderPosition, Viewset.ViewBoxes.Single(viewBox => viewBox.OrderPosition == OrderPosition).AssociatedImageGuid != Guid.Empty);
            }
            catch (LockException lockException)
            {
                Logger.Warn("An exception occurred upon execution of the method ResumeViewset.", lockException);
                ConfirmMessageController.Show(new ConfirmMessage(LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, lockException.BlockingLockInfos), BasicResources.InfoMessageTitle, false));
            }
            catch (Exception exception)
            {
                Logger.Warn("Resume Viewset failed", exception);
                var errorMessage = new ConfirmMessage(BasicResources.WarningMessageOnError, BasicResources.WarningMessageTitle, false);
                ConfirmMessageController.Show(errorMessage);
            }
        }

        /// <summary>
        /// Shows a hand cursor and enables the double-click tooltip only while resuming is
        /// possible; otherwise it resets both to the starting state.
        /// </summary>
        private void SetCursorAndToolbar()
        {
            if (CanResumeViewset())
            {
                CursorSign = Cursors.Hand.ToString();
                IsTooltipPlaceholderDoubleClickEnabled = true;
            }
            else
            {
                CursorSign = Cursors.Arrow.ToString();
                IsTooltipPlaceholderDoubleClickEnabled = false;
            }
        }
    }
}
