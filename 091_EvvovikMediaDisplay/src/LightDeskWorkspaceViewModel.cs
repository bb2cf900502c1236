/*
 * Fields and properties of a light desk workspace view model: the current element, the maximized
 * frame, the scroll offsets, the order position and the commands the view binds to. Setting
 * CurrentElement stores the element under a lock, sorts it into placeholder or media frame, and
 * reworks z-indices so the current element's z-index is updated. Setting MaximizedFrame first
 * adjusts swap-images tooltips, then pushes maximize flags to every media frame in
 * MediaWorkspaceElementViewModels and raises the properties that depend on it. LightDeskSize
 * passes straight through to the model's VisibleSize.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.Business.MediaDisplay;
using Evvovik.MediaDisplay.Resources.Properties;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Common.Resources;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Extensions;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Tools;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Point = System.Windows.Point;
using VelnoLin.Tools.Callbacks.Contracts;

namespace Evvovik.MediaDisplay
{
    public partial class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>, IDataTarget<IMediaSummaryContainer>
    {
        #region Fields

        /// <summary>
        /// Exposed to the view only as a plain ICommand through ChangeMediaViewCommand; its
        /// argument carries the source frame view model together with an MFType value.
        /// </summary>
        private readonly OwsUICommand<OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel, MFType>>
            _changeMediaViewCommand;

        private readonly IDialogService _dialogService;

        /// <summary>
        /// The generic arguments pair source items of type object with ILightDeskElementViewModel
        /// targets.
        /// </summary>
        private readonly
            ObservableCollectionSynchronizer<object, ILightDeskElementViewModel>
            _mediaFrameViewModelCollectionSynchronizer;

        private readonly IOrderManager _orderManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly CachedObservable<IRequest> _viewRequests;
        private readonly IViewsetRepository _viewsetRepository;
        /// <summary>
        /// Read and written only through CurrentElement, always under CurrentElementViewModelLock.
        /// </summary>
        private ILightDeskElementViewModel _currentElementViewModel;
        /// <summary>
        /// Backing field for CurrentFrameOrderPosition; only values above zero can make
        /// IsOrderPositionShown true.
        /// </summary>
        private int _currentFrameOrderPosition;
        private double _horizontalScrollOffset;
        /// <summary>
        /// A non-null value means the workspace is in maximized mode; HasMaximizedFrame is derived
        /// from this field alone.
        /// </summary>
        private ILightDeskMediaFrameViewModel _maximizedFrameViewModel;

        private readonly INotifyPropertyChangedTalkThroughListener _propertyListener;

        private Point _scrollPositionBeforeMaximize;
        private ILockContainer _swappingLock;
        private double _verticalScrollOffset;

        private readonly object _layoutLock;
        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly IOwsEventAggregator _eventAggregator;
        private bool _isClosed;
        private readonly object _closeLock;
        private readonly ILoggerService _loggerService;
        private readonly IMediaEraserWorkflow _mediaEraserWorkflow;
        private readonly IHideMediaWorkflow _hideMediaWorkflow;
        private readonly IMoveMediaWorkflow _moveMediaWorkflow;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly Func<LightDeskMediaFrameViewModel> _mediaFrameViewModelFactory;
        private readonly Func<PlaceholderViewModel> _placeholderViewModelFactory;
        private SwappingViewModel _swappingViewModel;
        private readonly IUserInputController _userInputController;
        private readonly IViewboxRenderStrategy _viewboxRenderStrategy;
        private readonly IViewsetChangedBroker _viewsetChangedBroker;
        private readonly IViewsetMutationService _viewsetMutationService;
        private readonly IViewsetRepository _viewsetRepositoryService;
        private readonly double _frameSpacing;

        #endregion

        #region Properties

        public bool CanMaximizedFrameBeScrolled
        {
            // True only when a frame is maximized and the model reports that frame's model as
            // being in viewset mode. The MaximizedFrame setter raises the change for this property
            // because the result depends on it.
            get
            {
                if (MaximizedFrame == null || !Model.IsFrameInViewsetMode(MaximizedFrame.Model))
                    return false;

                return true;
            }
        }

        public override ICommand ChangeMediaViewCommand
        {
            get { return _changeMediaViewCommand; }
        }

        public ILightDeskElementViewModel CurrentElement
        {
            get
            {
                lock (CurrentElementViewModelLock)
                {
                    return _currentElementViewModel;
                }
            }
            set
            {
                // Holds the value assigned inside the lock, so the z-index update below works on
                // the element this call set, even if another thread changes the field afterwards.
                ILightDeskElementViewModel currentElementViewModel;

                lock (CurrentElementViewModelLock)
                {
                    // Assigning the same reference returns early: no placeholder or frame update,
                    // no z-index rework and no property change notification.
                    if (_currentElementViewModel == value)
                    {
                        return;
                    }

                    _currentElementViewModel = value;
                    currentElementViewModel = _currentElementViewModel;
                }

                // The two as-casts split the element by type. A placeholder sets
                // CurrentPlaceholder and clears CurrentMediaFrame, a media frame does the reverse,
                // and null clears both.
                CurrentPlaceholder = value as PlaceholderViewModel;
                CurrentMediaFrame = value as ILightDeskMediaFrameViewModel;

                RearrangeZIndices();
                // ToList hands UpdateCurrentElementZIndex a snapshot, so it iterates a copy rather
                // than the live read-only collection.
                UpdateCurrentElementZIndex(currentElementViewModel, MediaWorkspaceElementViewModels.ToList());

                RaisePropertyChanged("CurrentElement");
            }
        }

        public IOwsUICommand CurrentFrameCloseCommand { get; }

        public IOwsUICommand CurrentFrameMaximizeCommand { get; }

        public int CurrentFrameOrderPosition
        {
            get { return _currentFrameOrderPosition; }
            // Raises IsOrderPositionShown as well, because that getter reads this value.
            private set
            {
                _currentFrameOrderPosition = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsOrderPositionShown));
            }
        }

        public IOwsUICommand<double> CurrentFrameRotateCommand { get; }

        public IOwsUICommand<double> CurrentFrameScaleCommand { get; }

        public IOwsUICommand CurrentFrameToggleMaximizeCommand { get; }

        public bool HasMaximizedFrame
        {
            get { return (_maximizedFrameViewModel != null); }
        }

        public double HorizontalScrollOffset
        {
            get { return _horizontalScrollOffset; }
            set
            {
                CompareSetRaiseProperty(ref _horizontalScrollOffset, value, () => HorizontalScrollOffset);
            }
        }

        /// <summary>
        /// In maximized mode only the position matters. Otherwise CanShowOrderPosition must also
        /// accept the current frame's inner model, and the null-conditionals pass null when there
        /// is no current frame. Example: position 3 while not maximized and CanShowOrderPosition
        /// returns false gives false.
        /// </summary>
        public bool IsOrderPositionShown
        {
            get
            {
                if (HasMaximizedFrame)
                {
                    return (CurrentFrameOrderPosition > 0);
                }
                else
                {
                    if (CanShowOrderPosition(CurrentMediaFrame?.InnerViewModel?.Model))
                    {
                        return (CurrentFrameOrderPosition > 0);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Pure pass-through to the model; this property raises no change notification of its own.
        /// </summary>
        public Size LightDeskSize
        {
            get
            {
                return Model.VisibleSize;
            }
            set
            {
                Model.VisibleSize = value;
            }
        }

        public ILightDeskMediaFrameViewModel MaximizedFrame
        {
            get { return _maximizedFrameViewModel; }
            private set
            {
                // Runs before the field changes, so the old maximized frame is still available to
                // have its tooltip restored.
                UpdateSwapImagesTooltips(_maximizedFrameViewModel, value);

                // RaiseHasMaximizedFrameChanged is passed as a callback, so HasMaximizedFrame
                // listeners are notified along with MaximizedFrame.
                CompareSetRaiseProperty(ref _maximizedFrameViewModel, value, RaiseHasMaximizedFrameChanged, () => MaximizedFrame);

                // The loop runs even when the value did not change, so the flags are reapplied.
                // Placeholders are skipped. Only the new maximized frame gets IsMaximized true,
                // and every frame gets IsParentInMaximizedMode true whenever any frame is
                // maximized.
                foreach (var elementViewModel in MediaWorkspaceElementViewModels)
                {
                    var frameViewModel = elementViewModel as ILightDeskMediaFrameViewModel;
                    if (frameViewModel == null)
                        continue;

                    frameViewModel.IsMaximized = value == frameViewModel;
                    frameViewModel.IsParentInMaximizedMode = value != null;
                }

                RaisePropertyChanged("CanMaximizedFrameBeScrolled");
            }
        }

        /// <summary>
        /// The newly maximized frame's swap-images menu item gets the tooltip explaining that
        /// swapping is disabled in maximized view. The previously maximized frame's item gets the
        /// general disabled tooltip back. Items are found by matching Header against the
        /// SwapImagesContextMenu resource, and when no item matches, nothing is changed.
        /// </summary>
        private void UpdateSwapImagesTooltips(ILightDeskMediaFrameViewModel currentValue, ILightDeskMediaFrameViewModel targetValue)
        {
            if (targetValue != null)
            {
                // The explicit cast requires every maximized frame view model to also implement
                // IMediaFrameViewModel; otherwise it throws InvalidCastException.
                var mfVmTarget = (IMediaFrameViewModel)targetValue;
                var currentSwapWithMenuItem = mfVmTarget.ContextMenuConfig.Items.FirstOrDefault(x => x.Header == Resources.Properties.Resources.SwapImagesContextMenu);
                if (currentSwapWithMenuItem != null)
                    currentSwapWithMenuItem.DisabledStateTooltip = Resources.Properties.Resources.DisabledSwapImagesForMaximizedViewContextMenuTooltip;
            }

            if (currentValue != null)
            {
                var mfVm = (IMediaFrameViewModel)currentValue;
                var currentSwapWithMenuItem = mfVm.ContextMenuConfig.Items.FirstOrDefault(x => x.Header == Resources.Properties.Resources.SwapImagesContextMenu);
                if (currentSwapWithMenuItem != null)
                    currentSwapWithMenuItem.DisabledStateTooltip = Resources.Properties.Resources.DisabledSwapImagesContextMenuTooltip;

            }
        }

        public IOwsUICommand MaximizedFrameDemaximizeCommand { get; }

        /// <summary>
        /// Read-only view over the workspace elements, which can be placeholders or media frames;
        /// the setters above iterate it to apply z-indices and maximize flags.
        /// </summary>
        public ReadOnlyObservableCollection<ILightDeskElementViewModel> MediaWorkspaceElementViewModels { get; }

        public IOwsUICommand NextFrameCommand { get; }

        public IOwsUICommand NextViewsetFrameCommand { get; }

        public IOwsUICommand PreviousFrameCommand { get; }

        public IOwsUICommand PreviousViewsetFrameCommand { get; }

        public IOwsUICommand PrintFrameCommand { get; }

        /// <summary>
        /// Typed as the concrete OwsUICommand rather than the IOwsUICommand interface used by the
        /// neighbouring commands.
        /// </summary>
        public OwsUICommand RasterImageMaximizeCommand { get; }

        public ICommand RemoveSelectedMeasurementCommand { get; }

        /// <summary>
        /// The argument carries the element to close through an OwsSourceContextUICommandArg,
        /// whereas CurrentFrameCloseCommand takes no argument.
        /// </summary>
        public IOwsUICommand<OwsSourceContextUICommandArg<ILightDeskElementViewModel>> SpecificFrameCloseCommand { get; }

        /// <summary>
        /// Its argument carries the media frame to maximize, while the parameterless maximize and
        /// toggle commands above take none.
        /// </summary>
        public IOwsUICommand<OwsSourceContextUICommandArg<ILightDeskMediaFrameViewModel>> SpecificFrameMaximizeCommand { get; }

        #endregion Properties
    }
}
