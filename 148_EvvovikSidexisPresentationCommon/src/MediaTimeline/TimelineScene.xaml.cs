/*
 * A WPF user control that shows timeline items in a 3D Viewport, with two coverflow containers:
 * one for media and one for sessions. Setting ViewMode picks which container is current and
 * visible, then refreshes the view and raises ViewModeChangedAction. Navigation, selection and
 * delete commands are exposed as read-only properties. Their private setters write to backing
 * fields declared near the end of the class. Dependency properties carry the scene's light
 * positions. A bubbling routed event, SummaryChanged, lets ancestor elements react.
 */
namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Tools.DispatchExtensions;
    using VelnoLin.Tools.EventArguments;
    using VelnoLin.Presentation.Controls.OpenMedia;
    using Evvovik.Sidexis.Presentation.Common.Contracts;

    /// <summary>
    /// Interaction logic for TimelineScene.xaml
    /// </summary>
    public partial class TimelineScene : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Spacing unit for the scene; DISTANCE_BETWEEN_ITEMS is twice this value, so 10 * 2 = 20.
        /// </summary>
        public const double FRONT_DISTANCE_BETWEEN_ITEMS = 10;

        /// <summary>
        /// Used only in the CarpetLightPosition default here: -11 - 20 / 2 = -21, giving a default
        /// of (0, -21, -50).
        /// </summary>
        public const double CAMERA_BORDER_CARPET_START_UP = -11;

        /// <summary>
        /// Computed at compile time from FRONT_DISTANCE_BETWEEN_ITEMS, so changing that constant
        /// also moves this value and the carpet light's default Y.
        /// </summary>
        public const double DISTANCE_BETWEEN_ITEMS = FRONT_DISTANCE_BETWEEN_ITEMS * 2;

        /// <summary>
        /// CLR wrapper for the routed event: handlers go into the element's routed handler store
        /// rather than a delegate field, so they also fire when the event bubbles up from child
        /// elements.
        /// </summary>
        public event RoutedEventHandler SummaryChanged
        {
            add
            {
                AddHandler(SummaryChangedEvent, value);
            }
            remove
            {
                RemoveHandler(SummaryChangedEvent, value);
            }
        }

        /// <summary>
        /// Defaults to the origin (0, 0, 0) when no binding or local value is set.
        /// </summary>
        public static readonly DependencyProperty LightPositionProperty =
           DependencyProperty.Register("LightPosition", typeof(Point3D), typeof(TimelineScene), new PropertyMetadata(new Point3D(0, 0, 0)));

        /// <summary>
        /// Default Y is CAMERA_BORDER_CARPET_START_UP - DISTANCE_BETWEEN_ITEMS / 2 = -11 - 10 =
        /// -21, and Z is -50.
        /// </summary>
        public static readonly DependencyProperty CarpetLightPositionProperty =
           DependencyProperty.Register("CarpetLightPosition", typeof(Point3D), typeof(TimelineScene), new PropertyMetadata(new Point3D(0, CAMERA_BORDER_CARPET_START_UP - DISTANCE_BETWEEN_ITEMS / 2, -50)));

        /// <summary>
        /// Registered without metadata, so its default value is null until a view model is assigned
        /// or bound.
        /// </summary>
        public static readonly DependencyProperty OpenMediaViewModelProperty =
            DependencyProperty.Register(nameof(OpenMediaViewModel), typeof(OpenMediaViewModel), typeof(TimelineScene));

        /// <summary>
        /// Registered as attached, so the value can be set on elements other than TimelineScene;
        /// its default is the origin.
        /// </summary>
        public static readonly DependencyProperty LightPositionNextCoverflowProperty =
           DependencyProperty.RegisterAttached("LightPositionNextCoverflowProperty", typeof(Point3D), typeof(TimelineScene), new PropertyMetadata(new Point3D(0, 0, 0)));

        /// <summary>
        /// Static and nullable, so one value is shared by all instances, and null is a separate
        /// state from false.
        /// </summary>
        private static bool? _isInDesignMode;

        private readonly List<Visual3D> _listWithObjectsToRemove;
        private readonly List<ITimelineItemViewModelBase> _imageDataToDrag;
        private readonly ObservableCollectionSynchronizer<ITimelineItemViewModelBase, WorkstationItemViewModel> _sync;
        private readonly ObservableCollection<WorkstationItemViewModel> _workstationItems;

        private readonly List<Visual3D> _constantViewportItems;

        private ITimelineItemViewModelBase _lastActivatedItem;
        private ITimelineItemViewModelBase _initialSelectedItem;
        /// <summary>
        /// Maps each date to the labels placed for it, so one date can carry several TimelineLabel
        /// instances.
        /// </summary>
        private Dictionary<DateTime, List<TimelineLabel>> _timelineMarkDictionary;

        /// <summary>
        /// Touch positions captured at touch-down and touch-up; comparing the two is what lets a
        /// touch gesture be interpreted.
        /// </summary>
        private TouchPoint _touchDownPositionOnScreen;
        private TouchPoint _touchUpPositionOnScreen;

        private bool _isDragging;

        private bool _isLocalDrop;
        private bool _givesCustomFeedback;
        private Cursor _cursorWithDragImage;

        private TimelineViewModel _viewModel;
        private ICoverflowViewModel _scrollingTargetCoverflow;
        private Point3DAnimation _lastAnimation;

        private Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation.TimelineRotationAnimation _timelineSwitchAnimation;

        private Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation.FadeOutAnimatable _fadeOutAnimatable;

        /// <summary>
        /// Marks whether the timeline switch animation is running, so other code can check for an
        /// animation already in progress.
        /// </summary>
        private bool _timelineSwitchAnimationPlaying;

        /// <summary>
        /// Starts as INITIAL so the first assignment of either real mode always passes the equality
        /// check in ViewMode and sets up a container.
        /// </summary>
        private TimelineViewMode _viewMode = TimelineViewMode.INITIAL;

        /// <summary>
        /// Null until ViewMode first receives MEDIA_VIEW or SESSION_VIEW, so CurrentCoverflow
        /// yields null while the mode is still INITIAL.
        /// </summary>
        private TimelineContainer _currentCoverflowsContainer;

        private DateTime _lastActivated;

        public event Action ViewModeChangedAction;

        public event Action StartChangingViewModeAction;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised if at least one selected item has been changed
        /// </summary>
        public event EventHandler<OwsValueEventArgs<IEnumerable<IMediaSummaryContainer>>> SelectedItemsChanged;

        public event EventHandler<OwsValueEventArgs<IMediaSummaryContainer>> ItemActivated;

        /// <summary>
        /// Private setter: only this class can replace the command, and the getter returns the
        /// backing field declared further down.
        /// </summary>
        public IOwsUICommand<int> NavigateVerticalCommand
        {
            get => _navigateVerticalCommand;
            private set => _navigateVerticalCommand = value;
        }

        public IOwsUICommand<int> NavigationHorizontalCommand
        {
            get => _navigationHorizontalCommand;
            private set => _navigationHorizontalCommand = value;
        }

        public IOwsUICommand<int> NavigateVerticalCtrlCommand
        {
            get => _navigateVerticalCtrlCommand;
            private set => _navigateVerticalCtrlCommand = value;
        }

        public IOwsUICommand<int> NavigationHorizontalCtrlCommand
        {
            get => _navigationHorizontalCtrlCommand;
            private set => _navigationHorizontalCtrlCommand = value;
        }

        public IOwsUICommand<int> NavigateVerticalShiftCommand
        {
            get => _navigateVerticalShiftCommand;
            private set => _navigateVerticalShiftCommand = value;
        }

        public IOwsUICommand<int> NavigationHorizontalShiftCommand
        {
            get => _navigationHorizontalShiftCommand;
            private set => _navigationHorizontalShiftCommand = value;
        }

        public IOwsUICommand SelectCommand
        {
            get => _selectCommand;
            private set
            {
                _selectCommand = value;
            }
        }

        public IOwsUICommand SelectCtrlCommand
        {
            get => _selectCtrlCommand;
            private set => _selectCtrlCommand = value;
        }

        public IOwsUICommand SelectShiftCommand
        {
            get => _selectShiftCommand;
            private set => _selectShiftCommand = value;
        }

        public IOwsUICommand DeleteCommand
        {
            get => _deleteCommand;
            private set => _deleteCommand = value;
        }

        /// <summary>
        /// The null-conditional access returns null instead of throwing when no container has been
        /// chosen yet.
        /// </summary>
        public ICoverflowViewModel CurrentCoverflow => _currentCoverflowsContainer?.CurrentCoverflow;

        public TimelineViewMode ViewMode
        {
            get => _viewMode;
            set
            {
                // Reassigning the current mode, for example MEDIA_VIEW while already in
                // MEDIA_VIEW, returns here, so the release, visibility switch and notifications do
                // not repeat.
                if (_viewMode.Equals(value))
                {
                    return;
                }

                _viewMode = value;
                // Runs before the container swap below, so _currentCoverflowsContainer still
                // refers to the previous mode's container at this point.
                ReleaseMediaSummary();

                // Exactly one container is made visible and the other hidden. A value that matches
                // neither branch leaves the container and visibility unchanged but still reaches
                // the refresh and notification below.
                if (_viewMode.Equals(TimelineViewMode.MEDIA_VIEW))
                {
                    _currentCoverflowsContainer = CoverflowsMediaContainer;
                    CoverflowsMediaContainer.SetVisibility(Visibility.Visible);
                    CoverflowsSessionContainer.SetVisibility(Visibility.Hidden);
                }
                else if (_viewMode.Equals(TimelineViewMode.SESSION_VIEW))
                {
                    _currentCoverflowsContainer = CoverflowsSessionContainer;
                    CoverflowsMediaContainer.SetVisibility(Visibility.Hidden);
                    CoverflowsSessionContainer.SetVisibility(Visibility.Visible);
                }

                // Runs after the new container is assigned, so it sees the container for the new
                // mode.
                SetCurrentViewModelView();
                // The null-conditional call skips the notification when nothing is subscribed.
                ViewModeChangedAction?.Dispatch();
            }
        }

        /// <summary>
        /// Bubble routing sends the event from this control up through its ancestors in the element
        /// tree.
        /// </summary>
        public static readonly RoutedEvent SummaryChangedEvent = EventManager.RegisterRoutedEvent("SummaryChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineScene));

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsWorkstationOpenProperty =
            DependencyProperty.Register(nameof(IsWorkstationOpen), typeof(bool), typeof(TimelineScene), new PropertyMetadata(false));

        /// <summary>
        /// Backing fields for the command properties above; each is assigned only through its
        /// property's private setter.
        /// </summary>
        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand<int> _navigateVerticalCommand;

        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand<int> _navigationHorizontalCommand;

        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand<int> _navigateVerticalCtrlCommand;

        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand<int> _navigationHorizontalCtrlCommand;

        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand<int> _navigateVerticalShiftCommand;

        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand<int> _navigationHorizontalShiftCommand;

        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand _selectCommand;

        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand _selectCtrlCommand;

        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand _selectShiftCommand;

        private VelnoLin.Presentation.Common.Contracts.IOwsUICommand _deleteCommand;

        private System.Windows.Point _deletePoints;

        /// <summary>
        /// Exposes the 3D Viewport as a plain FrameworkElement, so callers can reach the scene
        /// without depending on its 3D type.
        /// </summary>
        public FrameworkElement MainScene
        {
            get
            {
                return Viewport;
            }
        }
    }
}
