/*
 * Keeps the shared state of a light desk media workspace: frames, placeholders, maximized-frame
 * restore data, layout state and a tree of media data. Public properties read and write protected
 * backing members under the shared Lock. Setters compare and store inside the lock, return early
 * when nothing changed, and raise PropertyChanged only after the lock is released, so handlers
 * never run while it is held. Enabling AutoRequestLayout starts a layout request. Export info is
 * withheld while a layout is running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.MediaDisplay.Model
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        private readonly IHelpManager _helpManager;
        private readonly Func<LightDeskWorkspaceViewModel> _lightDeskWorkspaceViewModelFactory;
        /// <summary>
        /// Holds one restore entry per maximized frame, keyed by the frame model, so each frame can
        /// return to its former place independently.
        /// </summary>
        private readonly Dictionary<IMediaFrameModel, MaximizedFrameInfo> _maximizedFramesRestoreInfos;
        private readonly MediaDropHelper _mediaDropHelper;
        private readonly List<IMediaFrameModel> _multiSelectedFrames;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IWorkflowManager _workflowManager;
        /// <summary>
        /// AutoResetEvent lets each Set release at most one waiting thread and then resets by
        /// itself, so every preview-ready signal is consumed by a single waiter.
        /// </summary>
        private readonly AutoResetEvent _viewsetPreviewReadyToRenderEvent;
        private readonly IFilterProgressManager _filterProgressManager;
        private bool _isLayoutOngoing;
        private IClosable _lightDeskViewModel;
        private IPatientManager _patientManager;
        private static readonly double LayoutMargin;
        private static readonly double LayoutSpacing;
        private static readonly int MaximumColumnCount;
        private static readonly double MinimumFrameWidth;
        private static readonly double MinimumFrameHeight;
        private static readonly int MaximumRowCount;
        private static readonly double AspectRatioTolerance;
        private static readonly Size DefaultFrameSize;
        private static readonly double ZoomFactorStep;
        private static readonly int MaximumFrameCount;

        /// <summary>
        /// Only a change from false to true calls RequestLayout, and it does so after logging and
        /// notifying. Setting false just notifies. Setting the current value returns before any
        /// logging or notification.
        /// </summary>
        public bool AutoRequestLayout
        {
            get { lock (this.Lock) { return this.ProtectedAutoRequestLayout; } }
            set
            {
                lock (this.Lock)
                {
                    if (this.ProtectedAutoRequestLayout == value)
                        return;

                    this.ProtectedAutoRequestLayout = value;
                }

                // Logging, notification and the layout request run outside the lock, so a handler
                // that reads these properties cannot deadlock on Lock.
                Logger.Debug($"Setting {nameof(this.AutoRequestLayout)} to {value}.");
                this.RaisePropertyChanged(nameof(this.AutoRequestLayout));

                if (!value)
                    return;

                this.RequestLayout();
            }
        }

        public IPlaceholderModel CurrentPlaceholder
        {
            get { lock (this.Lock) return this.ProtectedCurrentPlaceholder; }
            set
            {
                lock (this.Lock)
                {
                    if (this.ProtectedCurrentPlaceholder == value)
                        return;

                    this.ProtectedCurrentPlaceholder = value;
                }

                this.RaisePropertyChanged(nameof(this.CurrentPlaceholder));
            }
        }

        /// <summary>
        /// The flag is copied to a local under the lock and the decision is made after release.
        /// During a layout an empty sequence is returned instead of the base info, so an export
        /// taken mid-layout yields no views rather than a half-built arrangement.
        /// </summary>
        public override IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo
        {
            get
            {
                var isLayoutOngoing = false;
                lock (this.Lock)
                    isLayoutOngoing = this.IsLayoutOngoing;

                if (!isLayoutOngoing)
                    return base.ExportableImageViewInfo;

                Logger.Debug("Get ExportableImageViewInfo in IsLayoutOngoing");
                return Enumerable.Empty<ExportableImageViewInfo>();
            }
        }

        /// <summary>
        /// For the Examination3D logical type only the frame at index 0 is returned. For any other
        /// type ToList takes a snapshot, so later changes to MediaFrames do not alter a sequence
        /// already handed out.
        /// </summary>
        public IEnumerable<IMediaFrameModel> ExportableMediaFrames => this.LogicalTypeName == "Examination3D" ? this.MediaFrames[0].AsEnumerable() : this.MediaFrames.ToList();

        /// <summary>
        /// The setter stores under the lock but neither checks for change nor raises
        /// PropertyChanged, unlike the other properties.
        /// </summary>
        public IMediaWorkspaceInstanceExternalDependency InstanceExternalDependency
        {
            get { lock (this.Lock) return this.ProtectedInstanceExternalDependency; }
            protected set
            {
                lock (this.Lock)
                    this.ProtectedInstanceExternalDependency = value;
            }
        }

        /// <summary>
        /// Same change-check-then-notify pattern. A repeated assignment of the current value raises
        /// no event.
        /// </summary>
        public bool IsClosing
        {
            get
            {
                lock (this.Lock)
                    return this.ProtectedIsClosing;
            }
            protected set
            {
                lock (this.Lock)
                {
                    if (value == ProtectedIsClosing)
                        return;

                    ProtectedIsClosing = value;
                }

                this.RaisePropertyChanged(nameof(this.IsClosing));
            }
        }


        private readonly List<LayoutConstraint> _availableLayoutConstraints;

        private readonly ILayoutManager _layoutManager;

        private readonly Func<LightDeskWorkspaceModel> _lightDeskWorkspaceFactory;

        private LayoutableView _layoutView;

        private readonly INotifyPropertyChangedListener _mediaDisplayResourceObserver;

        private readonly object _protectedStateLock = new object();

        private readonly Func<IProgressSequence> _progressSequenceFactory;

        private bool _autoRequestLayout;

        private IPlaceholderModel _currentPlaceholder;

        private IMediaWorkspaceInstanceExternalDependency _instanceExternalDependency;

        private bool _isClosing;

        private bool _isNewLayoutRequested;

        private bool _isRecoveringFromLayoutException;

        /// <summary>
        /// A new workspace starts in the Closed layout state until a layout is run.
        /// </summary>
        private LayoutState _layoutState = LayoutState.Closed;

        private ILightDeskLayoutTemplate _lightDeskLayoutTemplate;

        private IMediaFrameModel _maximizedFrame;

        private readonly ChangeActionList<IPlaceholderModel> _placeholderPool = new ChangeActionList<IPlaceholderModel> { ThreadSafe = false };

        private IMediaWorkspacePrototypeExternalDependency _prototypeExternalDependency;

        private Size _renderSize;

        /// <summary>
        /// The root node carries data with a null item and Undefined type and subtype, so it groups
        /// the real media data nodes without representing media itself.
        /// </summary>
        private readonly TreeNode<LightDeskMediaData> _treeRoot = new TreeNode<LightDeskMediaData>(new LightDeskMediaData(null, MediaTypes.Undefined, MediaSubTypes.Undefined));
        /// <summary>
        /// Restore data for the single frame held in _maximizedFrame, separate from the per-frame
        /// dictionary _maximizedFramesRestoreInfos.
        /// </summary>
        private MaximizedFrameInfo _mMaximizedFrameRestoreInfo;
        private readonly IUserInputController _userInputController;
        private readonly IViewsetChangedBroker _viewsetChangedBroker;
        private readonly IList<ViewsetWorkspaceHelperDto> _viewsetWorkspaceHelperDtos;
        private readonly IViewsetRepository _viewsetRepository;
    }
}
