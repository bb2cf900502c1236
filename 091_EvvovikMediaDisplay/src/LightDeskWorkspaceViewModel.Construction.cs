using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Evvovik.Business.MediaDisplay;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Callbacks.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.MediaDisplay
{
    /// <summary>
    /// Construction of the light desk view model: the services it works with, its element
    /// collection (frames and placeholders of the model), its commands and the events it follows.
    /// </summary>
    public partial class LightDeskWorkspaceViewModel : ILightDeskWorkspaceViewModel
    {
        /// <summary>
        /// Only stores the services and wires up the collection, commands and event subscriptions;
        /// nothing is loaded here.
        /// </summary>
        public LightDeskWorkspaceViewModel(
            DynamicMediaWorkspaceViewModelBaseDIArgs args,
            IDialogService dialogService,
            IOrderManager orderManager,
            IPatientRegistrationManager patientRegistrationManager,
            IViewsetRepository viewsetRepository,
            IUIDispatcherContext uiDispatcherContext,
            IOwsEventAggregator eventAggregator,
            ILoggerService loggerService,
            IMediaEraserWorkflow mediaEraserWorkflow,
            IHideMediaWorkflow hideMediaWorkflow,
            IMoveMediaWorkflow moveMediaWorkflow,
            IMediaSessionManager mediaSessionManager,
            Func<LightDeskMediaFrameViewModel> mediaFrameViewModelFactory,
            Func<PlaceholderViewModel> placeholderViewModelFactory,
            IUserInputController userInputController,
            IViewboxRenderStrategy viewboxRenderStrategy,
            IViewsetChangedBroker viewsetChangedBroker,
            INotifyPropertyChangedTalkThroughListener propertyListener)
            : base(args)
        {
            _dialogService = dialogService;
            _orderManager = orderManager;
            _patientRegistrationManager = patientRegistrationManager;
            _viewsetRepository = viewsetRepository;
            // The one repository instance serves both as repository and as repository service.
            _viewsetRepositoryService = viewsetRepository;
            _uiDispatcherContext = uiDispatcherContext;
            _eventAggregator = eventAggregator;
            _loggerService = loggerService;
            _mediaEraserWorkflow = mediaEraserWorkflow;
            _hideMediaWorkflow = hideMediaWorkflow;
            _moveMediaWorkflow = moveMediaWorkflow;
            _mediaSessionManager = mediaSessionManager;
            _mediaFrameViewModelFactory = mediaFrameViewModelFactory;
            _placeholderViewModelFactory = placeholderViewModelFactory;
            _userInputController = userInputController;
            _viewboxRenderStrategy = viewboxRenderStrategy;
            _viewsetChangedBroker = viewsetChangedBroker;
            _propertyListener = propertyListener;
            // No part implements the viewset mutation service (an interface without members); the
            // swapping view model it is handed to does not use it.
            _viewsetMutationService = null;
            // Separate lock objects keep layout changes and frame closing from blocking each
            // other.
            _layoutLock = new object();
            _closeLock = new object();
            // The zoom interactors of the light desk rank like those of the other workspaces.
            _frameSpacing = 0.1337;
            _viewRequests = new CachedObservable<IRequest>();

            // The elements follow the model's items (frames and placeholders); a frame whose view
            // model cannot be built is reported and taken out of the model.
            _mediaFrameViewModelCollectionSynchronizer = new ObservableCollectionSynchronizer<object, ILightDeskElementViewModel>(
                ElementViewModelConstructFunc, OnElementViewModelConstructException);
            // The read-only wrapper shows the synchronizer's changes as they happen but keeps
            // consumers from editing the element list.
            MediaWorkspaceElementViewModels = new ReadOnlyObservableCollection<ILightDeskElementViewModel>(_mediaFrameViewModelCollectionSynchronizer.ObservableCollection);

            // Execute relies on can-execute, which is false for a missing argument or for a frame
            // whose inner view model is not an IMediaFrameViewModelVolProjection.
            _changeMediaViewCommand = new OwsUICommand<OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel, MFType>>(
                arg => ExecuteChangeView(arg.SourceContext.InnerViewModel as IMediaFrameViewModelVolProjection, arg.Parameter),
                arg => arg?.SourceContext?.InnerViewModel is IMediaFrameViewModelVolProjection frame && CanExecuteChangeView(frame, arg.Parameter));

            // Closing the current element reuses the specific-frame close, with the current
            // element wrapped as the source.
            CurrentFrameCloseCommand = new OwsUICommand(
                () => ExecuteCloseSpecificFrame(new OwsSourceContextUICommandArg<ILightDeskElementViewModel>(CurrentElement)),
                () => CanExecuteOnCurrentElement() && CanExecuteCloseSpecificFrame(new OwsSourceContextUICommandArg<ILightDeskElementViewModel>(CurrentElement)));
            CurrentFrameMaximizeCommand = new OwsUICommand(
                () => ExecuteMaximizeSpecificFrame(new OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame)),
                CanExecuteOnCurrentFrame);
            CurrentFrameRotateCommand = new OwsUICommand<double>(RotateCurrentFrame, CanRotateCurrentFrame);
            CurrentFrameScaleCommand = new OwsUICommand<double>(ExecuteCurrentElementScale, _ => CanExecuteOnCurrentElement());
            CurrentFrameToggleMaximizeCommand = new OwsUICommand(ExecuteToggleCurrentFrameMaximizeCommand, () => CanExecuteOnCurrentFrame() && CanExecuteToggleCurrentFrameMaximizeCommand());
            MaximizedFrameDemaximizeCommand = new OwsUICommand(ExecuteResetMaximizedFrame, CanExecuteResetMaximizedFrame);
            // Frame stepping and printing have no can-execute check and are always enabled.
            NextFrameCommand = new OwsUICommand(OnNextFrame);
            PreviousFrameCommand = new OwsUICommand(OnPreviousFrame);
            NextViewsetFrameCommand = new OwsUICommand(() => OpenViewsetFrame(true), CanOpenNextViewsetFrame);
            // Both directions share the same enablement check.
            PreviousViewsetFrameCommand = new OwsUICommand(() => OpenViewsetFrame(false), CanOpenNextViewsetFrame);
            PrintFrameCommand = new OwsUICommand(OnPrintFrame);
            RasterImageMaximizeCommand = new OwsUICommand(
                () => ExecuteMaximizeRasterImage(new OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame)),
                () => CanExecuteOnCurrentFrame() && CanExecuteMaximizeRasterImage(new OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>(CurrentMediaFrame)));
            RemoveSelectedMeasurementCommand = new OwsUICommand<OwsSourceContextUICommandArg<SidexisMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>>>(
                ExecuteRemoveMeasurement, CanExecuteRemoveMeasurement);
            SpecificFrameCloseCommand = new OwsUICommand<OwsSourceContextUICommandArg<ILightDeskElementViewModel>>(ExecuteCloseSpecificFrame, CanExecuteCloseSpecificFrame);
            SpecificFrameMaximizeCommand = new OwsUICommand<OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>>(ExecuteMaximizeSpecificFrame, CanExecuteMaximizeSpecificFrame);

            // The execute actions dereference frame.Model.MediaRoot without checks and rely on the
            // can-execute methods below having seen it non-null.
            HideMediaFrameCommand = new OwsUICommand<IMediaFrameViewModel>(frame => MediaHider.HideMedia(frame.Model.MediaRoot), CanHideMediaFrame);
            UnhideMediaFrameCommand = new OwsUICommand<IMediaFrameViewModel>(frame => MediaHider.UnHideMedia(frame.Model.MediaRoot), CanUnhideMediaFrame);
            DeleteMediaFrameCommand = new OwsUICommand<IMediaFrameViewModel>(frame => MediaEraser.DeleteMediaAsync(frame.Model.MediaRoot), CanDeleteMediaFrame);
            UndeleteFrameCommand = new OwsUICommand<IMediaFrameViewModel>(frame => MediaEraser.RestoreMedia(frame.Model.MediaRoot), CanUndeleteCurrentFrame);

            // Every frame view model built for this desk gets the light desk's context menu
            // entries (hide, unhide, delete, undelete, swap, move to another patient).
            MediaFrameViewModelFactory.RegisterOnCreated(CreateMediaFrameContextMenu);
            // The move entry is bound to the mover as it is at the moment each frame is created.
            MediaFrameViewModelFactory.RegisterOnCreated(frame => CreateMoveMediaContextMenu(MediaMover, frame));

            // The handlers touch view state and are therefore delivered on the UI thread.
            EventAggregator.GetEvent<AnatomicRegionChangedEvent>().Subscribe(OnAnatomicRegionChanged, OwsThreadOption.UIThread);
            EventAggregator.GetEvent<MediaFrameRotatedEvent>().Subscribe(OnMediaFrameRotated, OwsThreadOption.UIThread);
            EventAggregator.GetEvent<MediaFrameMirroredEvent>().Subscribe(OnMediaFrameMirrored, OwsThreadOption.UIThread);
        }

        /// <summary>
        /// The interface gets the pan and zoom commands through explicit implementations.
        /// </summary>
        IOwsUICommand<Vector> ILightDeskWorkspaceViewModel.CurrentFramePanCommand => CurrentFramePanCommand;

        IOwsUICommand<double> ILightDeskWorkspaceViewModel.CurrentFrameZoomCommand => CurrentFrameZoomCommand;

        private IOwsUICommand<IMediaFrameViewModel> HideMediaFrameCommand { get; }

        private IOwsUICommand<IMediaFrameViewModel> UnhideMediaFrameCommand { get; }

        private IOwsUICommand<IMediaFrameViewModel> DeleteMediaFrameCommand { get; }

        private IOwsUICommand<IMediaFrameViewModel> UndeleteFrameCommand { get; }

        private bool CanHideMediaFrame(IMediaFrameViewModel frame)
        {
            // A frame without a model or media root is disabled; otherwise any objection from the
            // hider blocks the command.
            return frame?.Model?.MediaRoot != null && !MediaHider.CanHideMedia(frame.Model.MediaRoot).IsObjected();
        }

        private bool CanUnhideMediaFrame(IMediaFrameViewModel frame)
        {
            return frame?.Model?.MediaRoot != null && !MediaHider.CanUnHideMedia(frame.Model.MediaRoot).IsObjected();
        }

        private bool CanDeleteMediaFrame(IMediaFrameViewModel frame)
        {
            return frame?.Model?.MediaRoot != null && !MediaEraser.CanDeleteMedia(frame.Model.MediaRoot).IsObjected();
        }

        private bool CanUndeleteCurrentFrame(IMediaFrameViewModel frame)
        {
            return frame?.Model?.MediaRoot != null && !MediaEraser.CanRestoreMedia(frame.Model.MediaRoot).IsObjected();
        }

        /// <summary>
        /// The order positions of the viewset the frame shows, ascending; empty when the frame
        /// shows no viewset.
        /// </summary>
        private IList<int> GetViewsetOrderPositions(ILightDeskMediaFrameViewModel frame)
        {
            // Each step may come up empty: no frame or model, no viewset scan, or no metadata. All
            // of these give an empty list.
            var scan = frame?.Model == null ? null : Model.TryGetViewsetScanModel(frame.Model);
            var viewset = scan == null ? null : ViewsetRepository.LoadMetadata(scan);
            // Example: boxes at positions 3, 1 and 2 give [1, 2, 3].
            return viewset?.ViewBoxes?.Select(box => box.OrderPosition).OrderBy(position => position).ToList() ?? new List<int>();
        }

        /// <summary>
        /// Maximizes the next (or previous) frame of the maximized frame's viewset.
        /// </summary>
        private void OpenViewsetFrame(bool increasing)
        {
            // The step is taken within the viewset of the maximized frame, starting from the
            // current order position.
            var next = Model.GetNextViewsetFrameByOrderPosition(CurrentFrameOrderPosition, GetViewsetOrderPositions(MaximizedFrame), increasing, out var nextOrderPosition);
            if (next == null)
            {
                // At the end of the viewset nothing changes and the current position is kept.
                return;
            }

            // The position is updated only after the next frame has been maximized, so it always
            // matches the frame on display.
            Model.MaximizeFrame(next);
            CurrentFrameOrderPosition = nextOrderPosition;
        }
    }
}
