/*
 * View model for a light desk placeholder that can resume an interrupted or finished viewset scan.
 * Whenever the model changes, it re-links change notifications for position and size from the
 * model and looks up the scan named by the model's host guid. CanResumeViewset checks the scan's
 * order state and its template. It also loads the viewset metadata into Viewset, and ResumeViewset
 * depends on that data. ResumeViewset takes a write lock on the scan and then hands it to the
 * order processor. SetCursorAndToolbar turns the same check into a cursor shape and a double-click
 * flag for the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Business.MediaDisplay;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using VelnoLin.Data.Dto.Viewsets;

namespace Evvovik.Presentation.MediaDisplay
{
    /// <summary>
    /// This class represents the view model for a <see cref="ILightDeskMediaFrameViewModel"/>  containing a <see cref="PlaceholderModel"/>.
    /// </summary>
    public class PlaceholderViewModel : ViewModelBase<PlaceholderModel>, ILightDeskElementViewModel
    {
        #region fields

        private IScanModel _viewsetScan;
        private string _cursorSign;
        private bool _isTooltipPlaceholderDoubleClickEnabled;
        private int _zIndex;
        private string _toolTip;
        private string _disabledToolTip;
        #endregion

        #region ctor
        public PlaceholderViewModel(ILoggerService loggerService,
            ILocker locker,
            IMediaManager mediaManager,
            INotifyPropertyChangedTalkThroughListener npcListener,
            IOrderProcessor orderProcessor,
            IViewsetQueryService viewsetQueryService,
            IViewsetRepository viewsetRepository,
            IConfirmMessageController confirmMessageController)
        {
            // The logger is named after the runtime type, so subclasses log under their own name.
            Logger = loggerService.GetLogger(GetType());
            Locker = locker;
            MediaManager = mediaManager;
            NotifyPropertyChangedListener = npcListener;
            OrderProcessor = orderProcessor;
            ViewsetQueryService = viewsetQueryService;
            ViewsetRepository = viewsetRepository;
            ConfirmMessageController = confirmMessageController;

            _toolTip = Evvovik.MediaDisplay.Resources.Properties.Resources.FrameCloseCommandTooltip;
            // The cursor starts as an arrow and double-click stays disabled until
            // SetCursorAndToolbar finds the viewset resumable.
            _cursorSign = Cursors.Arrow.ToString();
            _isTooltipPlaceholderDoubleClickEnabled = false;
            // The command's can-execute check runs CanResumeViewset, so each query can reload
            // viewset metadata as a side effect.
            ResumeViewsetCommand = new OwsUICommand(ResumeViewset, CanResumeViewset);
            SetCursorAndToolbarCommand = new OwsUICommand(SetCursorAndToolbar);
        }

        #endregion

        #region properties

        public IScanModel ViewsetScan
        {
            get => _viewsetScan;
            // In the code shown here, only ModelChanged sets this.
            protected set => CompareSetRaiseProperty(ref _viewsetScan, value, () => ViewsetScan);
        }

        /// <summary>
        /// Without a model, the order position falls back to 0 and the size falls back to negative
        /// infinity.
        /// </summary>
        public int OrderPosition => Model?.OrderPosition ?? default(int);

        public double Width => Model?.Width ?? double.NegativeInfinity;

        public double Height => Model?.Height ?? double.NegativeInfinity;

        public string CursorSign
        {
            get => _cursorSign;
            set => CompareSetRaiseProperty(ref _cursorSign, value, () => CursorSign);
        }

        public bool IsTooltipPlaceholderDoubleClickEnabled
        {
            get => _isTooltipPlaceholderDoubleClickEnabled;
            set => CompareSetRaiseProperty(ref _isTooltipPlaceholderDoubleClickEnabled, value, () => IsTooltipPlaceholderDoubleClickEnabled);
        }

        #endregion

        #region commands

        public IOwsUICommand ResumeViewsetCommand { get; }
        public IOwsUICommand SetCursorAndToolbarCommand { get; }

        #endregion command

        #region protected

        protected ILogger Logger { get; }
        protected ILocker Locker { get; }
        protected IMediaManager MediaManager { get; }
        protected INotifyPropertyChangedTalkThroughListener NotifyPropertyChangedListener { get; }
        protected IOrderProcessor OrderProcessor { get; }
        protected IViewsetQueryService ViewsetQueryService { get; }
        protected IViewsetRepository ViewsetRepository { get; }
        protected IConfirmMessageController ConfirmMessageController { get; }
        protected ViewsetDto Viewset { get; set; }




        #endregion protected

        #region overrides

        protected override void ModelChanged(PlaceholderModel oldModel, PlaceholderModel newModel)
        {
            #region clean up
            base.ModelChanged(oldModel, newModel);
            // Detaching first removes the pass-throughs to the old model, so its later changes no
            // longer raise notifications on this view model.
            NotifyPropertyChangedListener.DetachAll();
            #endregion

            #region attach listener

            // Each of these five model properties is forwarded, so a change on the model raises
            // the property of the same name here.
            NotifyPropertyChangedListener
                .AttachPassThrough(newModel, model => model.OrderPosition, this, me => me.OrderPosition)
                .AttachPassThrough(newModel, model => model.Width, this, me => me.Width)
                .AttachPassThrough(newModel, model => model.Height, this, me => me.Height)
                .AttachPassThrough(newModel, model => model.X, this, me => me.X)
                .AttachPassThrough(newModel, model => model.Y, this, me => me.Y);

            #endregion

            #region in case the model has a guid an associated data see if we have a viewsetRepo

            // ViewsetScan becomes null when there is no model, when no medium exists for the host
            // guid, or when the medium found is not a scan.
            if (Model != null && MediaManager.DoesMediumExist(Model.ViewsetHostModelGuid))
            {
                ViewsetScan = MediaManager.GetMediaModel<IMediaBaseModel>(Model.ViewsetHostModelGuid) as IScanModel;
            }
            else
            {
                ViewsetScan = null;
            }

            #endregion
        }

        private bool CanResumeViewset()
        {
            try
            {
                // A single local copy keeps the null check, the order lookup and the metadata load
                // on the same scan.
                var scan = ViewsetScan;
                if (scan == null)
                {
                    return false;
                }

                var archiveOrderModel = scan.TryGetOrderFromTree();
                // Only orders in the viewset-canceled or completed state can be resumed.
                if (archiveOrderModel != null
                    && (OrderState.ViewsetCanceled == archiveOrderModel.State || OrderState.Completed == archiveOrderModel.State)
                )
                {
                    // The loaded metadata is kept in Viewset because ResumeViewset reads its view
                    // boxes afterwards.
                    Viewset = ViewsetRepository.LoadMetadata(scan);
                    var templateModel = ViewsetQueryService.TryGetViewsetTemplateWithLogicalName(Viewset.AssociatedMediaDescriptorName);
                    // Resumable only if a template matches the descriptor name and the scan was
                    // created no earlier than the template's last use. A template used again after
                    // the scan was taken blocks resuming.
                    return templateModel != null && scan.CreationTimeStamp >= templateModel.LastUsageTimeStamp;
                }

                return false;
            }
            catch (Exception exception)
            {
                // Any failure, including one from the metadata load or the template query, is
                // logged as a warning and counts as not resumable.
                Logger.Warn(
                    $"An exception occurred upon execution of the method {nameof(CanResumeViewset)}.",
                    exception);

                return false;
            }
        }

        private void ResumeViewset()
        {
            try
            {

                // Running the check again refreshes Viewset. The exception thrown here is handled
                // by the general catch below, which shows the error warning.
                if (!CanResumeViewset())
                {
                    throw new OwsInvalidOperationException(
                        "CanResumeViewset returned false. Despite this fact ResumeViewset has been called!");
                }

                // A write lock on the scan is required before resuming. A LockException raised
                // here leads to the lock-failure message below.
                Locker.AcquireOrEscalateLocks(new[]
                {
                    new KeyValuePair<Guid, LockLevel>(ViewsetScan.Guid, LockLevel.Write)
                });

                // The third argument is true when the view box at this placeholder's order
                // position already has an image. Single throws when no view box or more than one
                // matches, and the general catch handles that.
                OrderProcessor.ResumeViewsetSafe(
                    ViewsetScan,
                    OrderPosition,
                    Viewset.ViewBoxes.Single(viewBox => viewBox.OrderPosition == OrderPosition).AssociatedImageGuid != Guid.Empty
                );

            }
            catch (LockException exception)
            {
                Logger.Warn(
                    $"An exception occurred upon execution of the method {nameof(ResumeViewset)}.",
                    exception);

                // The lock-failure text is built from the validation state and the blocking lock
                // infos and shown under the info title.
                ConfirmMessageController.Show(new ConfirmMessage(LockerDefinitions.CreateLockFailedMessage(exception.LockerValidationState, exception.BlockingLockInfos)
                    , BasicResources.InfoMessageTitle, false));
            }
            catch (Exception error)
            {
                Logger.Warn("Resume Viewset failed", error);
                ConfirmMessage confirmMessage = new ConfirmMessage(BasicResources.WarningMessageOnError, BasicResources.WarningMessageTitle, false);

                ConfirmMessageController.Show(confirmMessage);
            }
        }

        private void SetCursorAndToolbar()
        {
            // A hand cursor together with the enabled double-click flag tells the view that
            // double-clicking will resume, and an arrow with the flag off means it will not.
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

        #endregion

        #region Implement ILightDeskElementViewModel

        /// <summary>
        /// Like the media frame, X and Y fall back to positive infinity when there is no model.
        /// </summary>
        public double X => Model?.X ?? double.PositiveInfinity;

        public double Y => Model?.Y ?? double.PositiveInfinity;

        public int ZIndex
        {
            get => _zIndex;
            set => CompareSetRaiseProperty(ref _zIndex, value, () => ZIndex);
        }

        public string ToolTip
        {
            get => _toolTip;
            set => CompareSetRaiseProperty(ref _toolTip, value, () => ToolTip);
        }

        public string DisabledToolTip
        {
            get => _disabledToolTip;
            set => CompareSetRaiseProperty(ref _disabledToolTip, value, () => DisabledToolTip);
        }



        #endregion
    }
}
