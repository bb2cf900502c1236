using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineAnimation;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public partial class TimelineScene
    {
        /// <summary>
        /// Wheel, touch and mouse input anywhere in a scene goes to the scene's own handlers. The
        /// left button-up is taken even when an image has handled it as its click, so the drag
        /// capture is always released.
        /// </summary>
        static TimelineScene()
        {
            EventManager.RegisterClassHandler(typeof(TimelineScene), MouseWheelEvent, new MouseWheelEventHandler(ScrollingEvent));
            EventManager.RegisterClassHandler(typeof(TimelineScene), TouchDownEvent, new System.EventHandler<TouchEventArgs>(Viewport3DTouchDown));
            EventManager.RegisterClassHandler(typeof(TimelineScene), TouchUpEvent, new System.EventHandler<TouchEventArgs>(Viewport3DTouchUp));
            EventManager.RegisterClassHandler(typeof(TimelineScene), MouseLeftButtonUpEvent, new MouseButtonEventHandler(TimelineSceneMouseLeftButtonUp), true);
            EventManager.RegisterClassHandler(typeof(TimelineScene), MouseMoveEvent, new MouseEventHandler(MouseMoveHandler));
        }

        /// <summary>
        /// Loads the scene's markup (viewport, camera, lights, carpet and the two coverflow
        /// containers), makes the keyboard commands and the view switch animation, and starts in
        /// the media view. In the designer only the markup is loaded.
        /// </summary>
        public TimelineScene()
        {
            _listWithObjectsToRemove = new List<Visual3D>();
            _imageDataToDrag = new List<ITimelineItemViewModelBase>();
            _constantViewportItems = new List<Visual3D>();
            _timelineMarkDictionary = new Dictionary<System.DateTime, List<TimelineLabel>>();
            _sync = new ObservableCollectionSynchronizer<ITimelineItemViewModelBase, WorkstationItemViewModel>(item => new WorkstationItemViewModel(item), null);
            _workstationItems = _sync.ObservableCollection;

            NavigateVerticalCommand = new OwsUICommand<int>(NavigateVerticalAction);
            NavigationHorizontalCommand = new OwsUICommand<int>(NavigateHorizontalAction);
            NavigateVerticalCtrlCommand = new OwsUICommand<int>(NavigateVerticalWithCtrlAction);
            NavigationHorizontalCtrlCommand = new OwsUICommand<int>(NavigateHorizontalWithCtrlAction);
            NavigateVerticalShiftCommand = new OwsUICommand<int>(NavigateVerticalWithShiftAction);
            NavigationHorizontalShiftCommand = new OwsUICommand<int>(NavigateHorizontalWithShiftAction);
            SelectCommand = new OwsUICommand(SelectActivatedItemAction);
            SelectCtrlCommand = new OwsUICommand(SelectActivatedItemWithCtrlAction);
            SelectShiftCommand = new OwsUICommand(SelectActivatedItemWithShiftAction);
            DeleteCommand = new OwsUICommand(DeleteCurrentCoverflowOrItemAction);

            InitializeComponent();

            if (IsInDesignMode)
            {
                return;
            }

            // The lights and the carpet stay in the viewport when the coverflow visuals are
            // rebuilt, and take no part in the item mouse handling.
            _constantViewportItems.Add(Light);
            _constantViewportItems.Add(Carpet);

            _timelineSwitchAnimation = new TimelineRotationAnimation(CarpetRotationNode, Viewport);
            _fadeOutAnimatable = new FadeOutAnimatable
            {
                DistanceBetweenItem = DISTANCE_BETWEEN_ITEMS,
                FrontDistanceBetweenItems = FRONT_DISTANCE_BETWEEN_ITEMS,
            };

            SetupEventHandlers();
            ViewMode = TimelineViewMode.MEDIA_VIEW;
        }
    }
}
