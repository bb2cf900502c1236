/*
 * Exposes the LightDesk workspace's private state to derived types and implements adding media and
 * the checks that come before changes. Every Add overload ends in AddCore or AddFramesCore, run
 * inside ExecuteWithProcessLock; overloads without an anchor derive one from the current frame.
 * CanAdd takes a snapshot of the prototype and instance dependencies under Lock, counts the
 * viewset media already in the representation tree, and checks the incoming media against those
 * limits. CalcAddMemCost relies on CanAdd, so media that cannot be added costs nothing. The other
 * checks combine this model's rules with vetoes from the instance dependency.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    /// Handles LightDesk WorkspacesModel
    /// </summary>
    public partial class LightDeskWorkspaceModel :
        DynamicMediaWorkspaceBase,
        ILightDeskWorkspaceModel
    {
        #region Fields / Properties

        /// <summary>
        /// Unless noted otherwise, the protected setters below assign the backing field directly,
        /// without taking the process lock or raising change notification.
        /// </summary>
        protected LayoutableView LightDeskWorkspaceView
        {
            get => _layoutView;
            set { _layoutView = value; }
        }

        protected INotifyPropertyChangedListener MaximizedFrameChangeListener => _mediaDisplayResourceObserver;

        protected object ProcessLock => _protectedStateLock;

        protected Func<IProgressSequence> ProgressSequenceFactory => _progressSequenceFactory;

        protected Boolean ProtectedAutoRequestLayout
        {
            get => _autoRequestLayout;
            set { _autoRequestLayout = value; }
        }

        protected IPlaceholderModel ProtectedCurrentPlaceholder
        {
            get => _currentPlaceholder;
            set { _currentPlaceholder = value; }
        }

        protected IMediaWorkspaceInstanceExternalDependency ProtectedInstanceExternalDependency
        {
            get => _instanceExternalDependency;
            set { _instanceExternalDependency = value; }
        }

        protected Boolean ProtectedIsClosing
        {
            get => _isClosing;
            set { _isClosing = value; }
        }

        protected Boolean ProtectedIsOverlayInUse
        {
            get => _isOverlayInUse;
            set { _isOverlayInUse = value; }
        }

        protected LayoutState ProtectedLayoutState
        {
            get => _layoutState;
            set { _layoutState = value; }
        }

        protected ILightDeskLayoutTemplate ProtectedLayoutTemplate
        {
            get => _lightDeskLayoutTemplate;
            set { _lightDeskLayoutTemplate = value; }
        }

        protected IMediaFrameModel ProtectedMaximizedFrame
        {
            get => _maximizedFrame;
            set { _maximizedFrame = value; }
        }

        protected ChangeActionList<IPlaceholderModel> ProtectedPlaceholders => _placeholderPool;

        protected IMediaWorkspacePrototypeExternalDependency ProtectedPrototypeExternalDependency
        {
            get => _prototypeExternalDependency;
            set { _prototypeExternalDependency = value; }
        }

        protected Size ProtectedVisibleSize
        {
            get => _renderSize;
            set { _renderSize = value; }
        }

        /// <summary>
        /// The setter stores nothing; it runs CreateRepresentationTreeOnSessionRestore with the
        /// value under the process lock. Reading the property returns ViewsetInfo, which may not be
        /// the object just assigned.
        /// </summary>
        protected ViewsetWorkspaceHelperDto RestorationTrigger
        {
            get => ViewsetInfo;
            set { ExecuteWithProcessLock(CreateRepresentationTreeOnSessionRestore, value); }
        }

        /// <summary>
        /// Holds the maximized frame info during session restoration until viewsets are restored.
        /// </summary>
        protected MaximizedFrameInfo RestoreMaximizedFrameInfo
        {
            get => _mMaximizedFrameRestoreInfo;
            set { _mMaximizedFrameRestoreInfo = value; }
        }

        protected TreeNode<LightDeskMediaData> RepresentationTree => _treeRoot;

        protected IUserInputController UserInputController => _userInputController;

        /// <summary>
        ///     Publish/Subscribe interface which simplifies the links to the viewset to the viewset maker responsible
        /// </summary>
        protected IViewsetChangedBroker ViewsetChangedBroker => _viewsetChangedBroker;

        /// <summary>
        /// Contains a helper object providing relevant viewset information for this workspace instance.
        /// If (and only if) this workspace instance is the initial one for a viewset, than it carries the viewset
        /// information object itself.
        /// Otherwise the initial workspace instance is referenced directly.
        /// </summary>
        protected ViewsetWorkspaceHelperDto ViewsetInfo
        {
            // GetViewsetInfo runs under the process lock with a null argument, and its object
            // result is cast back, because ExecuteWithProcessLock returns object.
            get => (ViewsetWorkspaceHelperDto)ExecuteWithProcessLock(GetViewsetInfo, null);
            set { ExecuteWithProcessLock(SetViewsetInfo, value); }
        }

        /// <summary>
        /// Contains a list of helper objects providing viewset information for all workspaces handled in this LightDesk model
        /// </summary>
        protected IList<ViewsetWorkspaceHelperDto> ViewsetInformation => _viewsetWorkspaceHelperDtos;

        protected IViewsetRepository ViewsetRepository => _viewsetRepository;

        #endregion Fields / Properties

        #region Methods

        #region Add

        public virtual void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, Boolean centeredAnchor, out IEnumerable<IMediaFrameModel> frames)
        {
            // AutoRequestLayout is read before the lock is taken, so AddCore uses the value seen
            // when the call was made.
            Boolean enforceLayout = AutoRequestLayout;
            // The lambda ignores its argument and returns AddCore's frames as object; the cast
            // restores the sequence type for the out parameter.
            frames = (IEnumerable<IMediaFrameModel>)ExecuteWithProcessLock(_ => AddCore(media, anchor, centeredAnchor, enforceLayout), null);
        }

        public override void Add(IEnumerable<IMediaSummaryContainer> media)
        {
            // Uses the anchor derived from the current frame and discards the created frames.
            Add(media, out _);
        }

        ///<remarks> The <paramref name="media"/> should be sorted in the desired order. </remarks>
        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            // With no current frame the anchor is the origin (0,0). Otherwise it is offset from
            // that frame, for example X becomes anchorFrame.X +
            // DefaultPositioningOffsetXDirection, and the anchor is never treated as centered.
            IMediaFrameModel anchorFrame = CurrentMediaFrame;
            Add(media, anchorFrame == null ? new Point() : new Point(anchorFrame.X + DefaultPositioningOffsetXDirection, anchorFrame.Y + DefaultPositioningOffsetYDirection), false, out frames);
        }


        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            // AddFramesCore runs under the process lock; only its added frames are passed back,
            // and the AddFramesResult is discarded.
            frames = (IEnumerable<IMediaFrameModel>)ExecuteWithProcessLock(_ =>
            {
                AddFramesCore(addFramesContext, out IEnumerable<IMediaFrameModel> addedFrames, out AddFramesResult _);
                return addedFrames;
            }, null);
        }
        public void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, Boolean centeredAnchor)
        {
            // Same as the four-argument overload, but the created frames are discarded.
            Add(media, anchor, centeredAnchor, out _);
        }

        #endregion Add

        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            // The input is made into a list only when it is not one already, so it is not
            // enumerated again by both CanAdd and the projection below.
            if (!(media is IList<IMediaSummaryContainer> mediaSummaryContainers))
                mediaSummaryContainers = media.ToList();

            // If the media cannot be added, no memory cost is reported.
            if (!CanAdd(mediaSummaryContainers))
                return Enumerable.Empty<MemCostToken>();

            // Each container is resolved to its category-specific media, and all of their cost
            // tokens are flattened into one lazy sequence that is evaluated when the caller
            // enumerates it.
            return Enumerable
                .Select(mediaSummaryContainers, mediaSummaryContainer => mediaSummaryContainer.GetByMediaCategory())
                .SelectMany(mediaModel => mediaModel.CalcMemCost());
        }

        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers)
        {
            IMediaWorkspacePrototypeExternalDependency prototypeExternalDependency;
            IMediaWorkspaceInstanceExternalDependency instanceExternalDependency;

            // Both dependencies are read together under Lock; the checks below use only these
            // local copies.
            lock (Lock)
            {
                prototypeExternalDependency = ProtectedPrototypeExternalDependency;
                instanceExternalDependency = ProtectedInstanceExternalDependency;
            }
            //CheckMediaViewsetLimitation
            Dictionary<int, int> countHelper = new Dictionary<int, int> { { 0, 0 } };

            this.RepresentationTree.Traverse(n => countHelper[0] += n.Value.RepresentedMedia.Count(m => m is IViewsetMediaSummaryContainer));

            // Viewset containers are taken from the full input, so image volumes are excluded from
            // the dependency checks but not from the viewset count.
            var mediaAddedSummary = mediaSummaryContainers as IList<IMediaSummaryContainer> ?? mediaSummaryContainers.ToList();
            var viewsetContainers = mediaAddedSummary.OfType<IViewsetContainer>().ToList();

            // Media flagged ImageVolume are left out of the set passed to the external CanAdd
            // checks.
            var noVolumes = mediaAddedSummary
                .Where(msc => !((MediaCategory)msc.MediaCategoryMask).HasFlag(MediaCategory.ImageVolume)).ToList();
            // The predicate does not depend on m, so All only decides whether noVolumes is empty.
            // An input made only of image volumes yields true without evaluating the predicate.
            // Viewsets pass only when the sum stays within the maximum; for example, with a
            // maximum of 4, 3 viewsets already in the tree and 2 added, the total of 5 rejects the
            // input.
            if (noVolumes.All(m =>
                    (prototypeExternalDependency == null || prototypeExternalDependency.CanAdd(noVolumes)) &&
                    (instanceExternalDependency == null || instanceExternalDependency.CanAdd(noVolumes)) &&
                    (viewsetContainers.Count == 0 || ((prototypeExternalDependency == null) && (instanceExternalDependency == null) && !(viewsetContainers.Count + countHelper[0] > MaximumNumberOfSupportedViewsets))))) //just allow adding all the viewsets when neither the prototype nor the instance is not null, because only then the viewset can directly be spawned
                return true;
            return false;
        }

        public override Boolean CanChangeMediaFrame(IMediaFrameModel frameToChange,
            MFType newMediaFrameType)
        {
            // The instance dependency is consulted first, before frameToChange is checked for
            // null, so it can veto even a null frame.
            IMediaWorkspaceInstanceExternalDependency mediaAssignmentAuthority =
                InstanceExternalDependency;

            if (mediaAssignmentAuthority != null && !mediaAssignmentAuthority.CanChangeMediaFrame(frameToChange, newMediaFrameType))
            {
                return false;
            }

            if (frameToChange == null)
            {
                return false;
            }

            // Only frames that belong to this workspace can be changed.
            if (!MediaFrames.Contains(frameToChange))
                return false;

            // MFTypeConfiguration is cast to the concrete configuration to reach
            // TryDetermineMFType; if no type can be determined the result is false. For a volume
            // projection root, the change is allowed only if the projection type equals the one
            // mapped from the determined type. Otherwise the determined type must equal this
            // workspace's MediaFrameType.
            return ((Evvovik.Sidexis.Business.Common.MediaFrame.MFTypeConfiguration)MFTypeConfiguration)
            .TryDetermineMFType(frameToChange.MediaRoot, newMediaFrameType, out MFType mfType)
            && (frameToChange.MediaRoot is IMediaFrameVolProjection mediaFrameVolProjection? (mediaFrameVolProjection.VPType == mediaFrameVolProjection.ToVolumeProjectionType(mfType)) : (mfType == MediaFrameType));
        }

        public override IEnumerable<QueryObjection> CanCloseQuery()
        {
            var mediaAssignmentAuthority = InstanceExternalDependency;
            // Objections from the base class come first, followed by any from the instance
            // dependency; when there is none, QueryObjection.None is appended instead.
            return base.CanCloseQuery().Concat(
                mediaAssignmentAuthority == null
                    ? QueryObjection.None
                    : mediaAssignmentAuthority.CanCloseQuery());
        }

        public Boolean CanFramePerformViewsetRetake(IMediaFrameModel frame)
        {
            //CheckMediaFrame
            return (Boolean)ExecuteWithProcessLock(_ =>
            {
                if (!(frame is IViewsetMediaFrameHost viewsetMediaFrame))
                    return false;

                var viewsetMediaSummaries = viewsetMediaFrame.ViewsetMediaSummaries.ToList();
                if (viewsetMediaSummaries.Count < 1)
                    return false;

                var viewsetIds = viewsetMediaSummaries.Select(viewsetInfo => viewsetInfo.Id).Distinct().ToList();
                return viewsetIds.Count == 1 && IsViewsetRepeatPossible(viewsetIds[0]);
            }, null);
        }
        #endregion Methods
    }

}
