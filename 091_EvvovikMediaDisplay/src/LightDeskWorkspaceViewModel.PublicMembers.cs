/*
 * Public and protected surface of the light desk workspace view model. It exposes the scroll
 * offset and a stream of view requests, wraps private fields in protected accessors, and forwards
 * adding media, moving elements, edits and view-loaded notifications to the workspace model. The
 * current media frame and the current placeholder are both read from one shared element field
 * under a lock, but setting either writes to the model instead of that field. Closing unsubscribes
 * three media-frame event handlers from the event aggregator.
 */
using System;
using VelnoLin.Presentation.Model.Contracts;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Controls.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.MediaCompare.Resources;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Business.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Tools.Callbacks.Contracts;

namespace Evvovik.MediaDisplay
{
    public partial class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>, IDataTarget<IMediaSummaryContainer>, IDataTargetBase<IMediaSummaryContainer>, IClosable
    {
        #region Properties

        public double VerticalScrollOffset
        {
            get => _verticalScrollOffset;

            set => CompareSetRaiseProperty(ref _verticalScrollOffset, value, () => VerticalScrollOffset);
        }

        public IObservable<IRequest> ViewRequests => _viewRequests;

        #endregion

        #region Protected Stuff

        #region Property
        /// <summary>
        /// The same lock object guards reads of the current element for both the media-frame and
        /// the placeholder accessors.
        /// </summary>
        protected object CurrentElementViewModelLock => _layoutLock;
        protected ILightDeskMediaFrameViewModel CurrentMediaFrame
        {
            get
            {
                // The `as` cast yields null whenever the current element is a placeholder or any
                // other type, so at most one of CurrentMediaFrame and CurrentPlaceholder is
                // non-null at a time.
                lock (CurrentElementViewModelLock)
                {
                    return _currentElementViewModel as ILightDeskMediaFrameViewModel;
                }
            }
            set
            {
                // Null clears the model's current frame straight away, without touching any
                // annotations.
                if (value == null)
                {
                    Model.CurrentMediaFrame = null;
                    return;
                }

                // Choosing the frame that is already current returns early, so its annotations
                // keep their visibility.
                if (ReferenceEquals(Model.CurrentMediaFrame, value.Model))
                    return;

                // Before a different frame becomes current, every annotation on every frame in the
                // model is hidden.
                foreach (var mediaFrame in Model?.MediaFrames)
                    foreach (var annotation in mediaFrame?.Annotations)
                        annotation.IsHidden = true;

                Model.CurrentMediaFrame = value.Model;
            }
        }
        protected PlaceholderViewModel CurrentPlaceholder
        {
            get
            {
                lock (CurrentElementViewModelLock)
                {
                    return _currentElementViewModel as PlaceholderViewModel;
                }
            }
            // A null value clears the model's current placeholder; otherwise the placeholder's own
            // model is stored.
            set => Model.CurrentPlaceholder = value?.Model;
        }
        protected IUIDispatcherContext DispatcherContext => _uiDispatcherContext;
        protected IOwsEventAggregator EventAggregator => _eventAggregator;
        protected bool IsSwapOngoing
        {
            get => _isClosed;
            set => _isClosed = value;
        }
        protected object IsSwapOngoingLock => _closeLock;
        protected ILoggerService LoggerService => _loggerService;
        protected IMediaEraserWorkflow MediaEraser => _mediaEraserWorkflow;
        protected IHideMediaWorkflow MediaHider => _hideMediaWorkflow;
        protected IMoveMediaWorkflow MediaMover => _moveMediaWorkflow;
        protected IMediaSessionManager MediaSessionManager => _mediaSessionManager;
        protected Func<LightDeskMediaFrameViewModel> OuterMediaFrameViewModelFactory => _mediaFrameViewModelFactory;
        protected Func<PlaceholderViewModel> PlaceholderViewModelFactory => _placeholderViewModelFactory;
        protected SwappingViewModel SwappingViewModel
        {
            get => _swappingViewModel;
            set => _swappingViewModel = value;
        }
        protected IUserInputController UserInputController => _userInputController;
        protected IViewboxRenderStrategy ViewboxRenderStrategy => _viewboxRenderStrategy;
        protected IViewsetChangedBroker ViewsetChangedBroker => _viewsetChangedBroker;
        protected IViewsetMutationService ViewsetMutationService => _viewsetMutationService;
        protected IViewsetRepository ViewsetRepository => _viewsetRepositoryService;
        protected double ZoomPriority => _frameSpacing;

        #endregion

        #endregion


        #region Public Methods

        /// <summary>
        /// The model's out result is discarded; only the add itself is run through TryDoAdd.
        /// </summary>
        public void Add(IEnumerable<IMediaSummaryContainer> media)
        {
            TryDoAdd(() => Model.Add(media, out _));
        }

        /// <summary>
        /// The anchor point and the centeredAnchor flag are passed to the model unchanged, so the
        /// model decides where the media lands.
        /// </summary>
        public void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor)
        {
            TryDoAdd(() => Model.Add(media, anchor, centeredAnchor));
        }

        public bool CanAdd(IEnumerable<IMediaSummaryContainer> items)
        {
            // The cast selects the model's IDataTargetBase implementation of CanAdd, and its
            // answer is returned as is.
            return ((IDataTargetBase<IMediaSummaryContainer>)Model).CanAdd(items);
        }

        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            // Returns a new empty list, so this view model never raises an objection to closing.
            return new List<QueryObjection>();
        }

        public void ElementEdited()
        {
            Model?.ElementEdited();
        }

        public void MoveElement(ILightDeskElementViewModel element, double x, double y)
        {
            // A media frame is positioned through its inner view model's model; a frame whose
            // inner view model or model is null is silently skipped.
            if (element is LightDeskMediaFrameViewModel lightDeskElem)
                if (lightDeskElem.InnerViewModel?.Model != null)
                    Model.SetFramePosition(lightDeskElem.InnerViewModel.Model, x, y);
            // A placeholder is moved only when its model is a PlaceholderModel; elements of any
            // other type fall through both checks and are ignored.
            if (element is PlaceholderViewModel placeHolderElem)
                if (placeHolderElem?.Model is PlaceholderModel phModel)
                    Model.SetPlaceholderPosition(phModel, x, y);
        }

        public void OnClosed()
        {
            // Removes the same handler methods from the aggregator's events, so those events no
            // longer call into this view model after it has closed.
            EventAggregator.GetEvent<AnatomicRegionChangedEvent>().Unsubscribe(OnAnatomicRegionChanged);
            EventAggregator.GetEvent<MediaFrameRotatedEvent>().Unsubscribe(OnMediaFrameRotated);
            EventAggregator.GetEvent<MediaFrameMirroredEvent>().Unsubscribe(OnMediaFrameMirrored);
        }

        /// <summary>
        /// Intentionally empty; nothing has to be done before closing.
        /// </summary>
        public void OnClosing()
        {
        }

        public void OnViewLoaded()
        {
            // Forwards the view-loaded notification to the model, so any setup that depends on the
            // loaded view happens there.
            Model.OnLightDeskViewLoaded();
        }
        #endregion
    }
}
