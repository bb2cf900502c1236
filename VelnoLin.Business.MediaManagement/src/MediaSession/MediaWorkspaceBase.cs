using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Base of the media workspaces: holds the workspace's frames and its current frame, the media
    /// the frames show, its identity in the session (guid and database key) and its part in session
    /// backups. Subclasses decide which media they accept and how frames are created for them.
    /// </summary>
    public abstract class MediaWorkspaceBase : NotifyPropertyChangedBase, IMediaWorkspaceModelInternal, IImageViewExportProvider
    {
        private const int NoKey = 0;

        private readonly ChangeActionList<IMediaFrameModel> _mediaFrames;
        private readonly ChangeActionList<IMediaBaseModel> _media;
        private readonly MixinContainer _mixinContainer;
        private readonly object _lock = new object();

        private IMediaFrameModel _currentMediaFrame;
        private string _title;
        private string _logicalTypeName;
        private string _logicalCategoryName;
        private Guid _guid;
        private Guid? _originalGuid;
        private int _key;
        private int? _originalKey;

        /// <summary>
        /// For workspaces that bring their own services; <see cref="Logger"/>,
        /// <see cref="OwsCommandManager"/> and <see cref="MediaSessionManager"/> stay null.
        /// </summary>
        protected MediaWorkspaceBase()
        {
            _guid = Guid.NewGuid();
            _mixinContainer = new MixinContainer(this);
            _mediaFrames = new ChangeActionList<IMediaFrameModel>(OnMediaFramesChanged);
            _media = new ChangeActionList<IMediaBaseModel>(() => RaisePropertyChanged(nameof(Media)));
        }

        protected MediaWorkspaceBase(MediaWorkspaceBaseDIArgs args, string logicalTypeName, string logicalCategoryName, string title)
            : this()
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            MediaSessionManager = args.MediaSessionManager;
            OwsCommandManager = args.OwsCommandManager;
            Logger = args.LoggerService?.GetLogger(GetType());
            _logicalTypeName = logicalTypeName;
            _logicalCategoryName = logicalCategoryName;
            _title = title;
        }

        /// <summary>
        /// The maps of the workspaces' stored form; each workspace type defines its own maps here.
        /// </summary>
        public static GenericTypeMapper MetaDataMapper { get; } = new GenericTypeMapper();

        public Guid Guid => _guid;

        /// <summary>
        /// The database key of the stored workspace; 0 while it is not stored.
        /// </summary>
        public int Key => _key;

        public string Title
        {
            get { return _title; }
            protected set { CompareSetRaiseProperty(ref _title, value); }
        }

        public string LogicalTypeName
        {
            get { return _logicalTypeName; }
            set { CompareSetRaiseProperty(ref _logicalTypeName, value); }
        }

        public string LogicalCategoryName
        {
            get { return _logicalCategoryName; }
            set { CompareSetRaiseProperty(ref _logicalCategoryName, value); }
        }

        public MixinContainer MixinContainer => _mixinContainer;

        public IOwsReadOnlyList<IMediaFrameModel> MediaFrames => _mediaFrames;

        public IEnumerable<IMediaBaseModel> Media => _media;

        /// <summary>
        /// The frame the user works on; null or one of <see cref="MediaFrames"/>.
        /// </summary>
        public IMediaFrameModel CurrentMediaFrame
        {
            get { return _currentMediaFrame; }
            set
            {
                if (value != null && !_mediaFrames.Contains(value))
                {
                    throw new ArgumentException("The current media frame must be a frame of the workspace.", nameof(value));
                }

                var oldFrame = _currentMediaFrame;
                if (CompareSetRaiseProperty(ref _currentMediaFrame, value))
                {
                    CurrentMediaFrameChanged(oldFrame, value);
                }
            }
        }

        /// <summary>
        /// The views of this workspace that can be exported, one per frame.
        /// </summary>
        public virtual IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo => Enumerable.Empty<ExportableImageViewInfo>();

        /// <summary>
        /// The frames of the workspace; every change updates <see cref="Media"/> and keeps the
        /// current frame one of the frames.
        /// </summary>
        protected ChangeActionList<IMediaFrameModel> MediaFramesInternal => _mediaFrames;

        /// <summary>
        /// The media the workspace holds (normally those its frames show).
        /// </summary>
        protected ChangeActionList<IMediaBaseModel> MediaInternal => _media;

        protected object Lock => _lock;

        protected ILogger Logger { get; }

        protected IOwsCommandManager OwsCommandManager { get; }

        protected IMediaSessionManager MediaSessionManager { get; }

        #region Adding and removing frames

        public abstract bool CanAdd(IEnumerable<IMediaSummaryContainer> media);

        public abstract void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames);

        public abstract IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media);

        public virtual void Add(IEnumerable<IMediaSummaryContainer> media)
        {
            Add(media, out _);
        }

        /// <summary>
        /// Frames can be taken over when there are some and none of them is in this workspace yet.
        /// </summary>
        public virtual bool CanAdd(AddFramesContext addFramesContext)
        {
            if (addFramesContext == null || addFramesContext.Frames.Count == 0)
            {
                return false;
            }

            return addFramesContext.Frames.All(frame => frame != null && !_mediaFrames.Contains(frame));
        }

        /// <summary>
        /// Takes the context's frames over as they are; the first of them becomes the current frame.
        /// </summary>
        public virtual void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            if (!CanAdd(addFramesContext))
            {
                throw new InvalidOperationException("The frames cannot be added to the workspace (" + LogicalTypeName + ").");
            }

            var added = addFramesContext.Frames.ToList();
            _mediaFrames.AddRange(added);
            CurrentMediaFrame = added[0];
            frames = added;
        }

        /// <summary>
        /// Frames of another workspace cannot be removed here; the frames' own objections against
        /// closing are objections against removing them.
        /// </summary>
        public virtual IEnumerable<QueryObjection> CanRemoveQuery(IEnumerable<IMediaFrameModel> frames)
        {
            var frameList = (frames ?? Enumerable.Empty<IMediaFrameModel>()).ToList();
            var objections = new List<QueryObjection>();

            if (frameList.Any(frame => frame == null || !_mediaFrames.Contains(frame)))
            {
                objections.Add(new QueryRejection("Only frames of the workspace (" + LogicalTypeName + ") can be removed from it."));
            }

            objections.AddRange(frameList.Where(frame => frame != null).SelectMany(frame => frame.CanCloseQuery() ?? QueryObjection.None));
            return objections;
        }

        /// <summary>
        /// Removes and closes the frames; frames not in the workspace are skipped.
        /// </summary>
        public virtual void Remove(IEnumerable<IMediaFrameModel> frames)
        {
            var toRemove = (frames ?? Enumerable.Empty<IMediaFrameModel>()).Where(frame => frame != null && _mediaFrames.Contains(frame)).ToList();
            if (toRemove.Count == 0)
            {
                return;
            }

            toRemove.ForEach(frame => frame.OnClosing());

            using (_mediaFrames.BeginBulkChange())
            {
                toRemove.ForEach(frame => _mediaFrames.Remove(frame));
            }

            toRemove.ForEach(frame => frame.OnClosed());
        }

        #endregion

        #region Showing and closing

        /// <summary>
        /// Makes this workspace the current one of the current media session.
        /// </summary>
        public virtual void Show()
        {
            var mediaSession = MediaSessionManager?.CurrentMediaSession;
            if (mediaSession == null || !mediaSession.OpenMediaWorkspaces.Contains(this))
            {
                return;
            }

            mediaSession.CurrentMediaWorkspace = this;
            OnPostActivated();
        }

        /// <summary>
        /// Called after <see cref="Show"/> made this workspace the current one of the session.
        /// </summary>
        protected virtual void OnPostActivated()
        {
        }

        /// <summary>
        /// Removes this workspace from the current media session, which closes it.
        /// </summary>
        public virtual void Close()
        {
            var mediaSession = MediaSessionManager?.CurrentMediaSession;
            if (mediaSession == null || !mediaSession.OpenMediaWorkspaces.Contains(this))
            {
                return;
            }

            mediaSession.Remove(this);
        }

        public virtual UIElement TryGetWorkspaceView()
        {
            return null;
        }

        /// <summary>
        /// The objections of the frames against closing.
        /// </summary>
        public virtual IEnumerable<QueryObjection> CanCloseQuery()
        {
            return _mediaFrames.SelectMany(frame => frame.CanCloseQuery() ?? QueryObjection.None).ToList();
        }

        public virtual void OnClosing()
        {
            foreach (var frame in _mediaFrames)
            {
                frame.OnClosing();
            }
        }

        /// <summary>
        /// Closes the frames and empties the workspace.
        /// </summary>
        public virtual void OnClosed()
        {
            var frames = _mediaFrames.ToList();
            CurrentMediaFrame = null;
            _mediaFrames.Clear();
            frames.ForEach(frame => frame.OnClosed());
        }

        /// <summary>
        /// A workspace is its own prototype.
        /// </summary>
        public virtual IMediaWorkspaceModelInternal GetInstance()
        {
            return this;
        }

        #endregion

        #region Session persistence

        /// <summary>
        /// A workspace without frames has nothing to restore, so it is not stored.
        /// </summary>
        public virtual bool ShouldBePersisted()
        {
            return _mediaFrames.Count > 0;
        }

        public virtual IEnumerable<ISessionPersistenceAware> GetPersistenceObjects()
        {
            return this.AsEnumerable();
        }

        /// <summary>
        /// Replaces the guid while the workspace is stored as a copy; the first original guid is
        /// kept for <see cref="ResetGuid"/>.
        /// </summary>
        public void UpdateGuid(Guid newGuid)
        {
            if (_originalGuid == null)
            {
                _originalGuid = _guid;
            }

            _guid = newGuid;
        }

        public void ResetGuid()
        {
            if (_originalGuid == null)
            {
                return;
            }

            _guid = _originalGuid.Value;
            _originalGuid = null;
        }

        /// <summary>
        /// The base holds no guid of another persistence object, so nothing is remapped here.
        /// </summary>
        public virtual void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map)
        {
        }

        /// <summary>
        /// Sets the database key the workspace was stored under; the first original key is kept
        /// for <see cref="ResetKey"/>.
        /// </summary>
        public void UpdateKey(int newKey)
        {
            if (_originalKey == null)
            {
                _originalKey = _key;
            }

            _key = newKey;
        }

        public void ResetKey()
        {
            if (_originalKey == null)
            {
                return;
            }

            _key = _originalKey.Value;
            _originalKey = null;
        }

        /// <summary>
        /// Forgets the key, so the workspace is stored as a new one next time.
        /// </summary>
        public void ClearKey()
        {
            _key = NoKey;
            _originalKey = null;
        }

        /// <summary>
        /// The stored form of the workspace, written with the map its type defined in
        /// <see cref="MetaDataMapper"/>.
        /// </summary>
        public MetaObject ToDto()
        {
            OnBeforeToDto();
            try
            {
                return MetaDataMapper.Map(this);
            }
            finally
            {
                OnAfterToDto();
            }
        }

        /// <summary>
        /// Restores the frames rebuilt from the stored session. When none of them becomes the
        /// current frame, the first frame does.
        /// </summary>
        public WorkspaceRestorationResult FromDtos(IEnumerable<FrameRestorationResult> frames)
        {
            var restorationResults = OnAfterFromDto(frames ?? Enumerable.Empty<FrameRestorationResult>()).ToList();
            var result = RestoreFrames(restorationResults);

            if (CurrentMediaFrame == null && _mediaFrames.Count > 0)
            {
                CurrentMediaFrame = _mediaFrames[0];
            }

            return result;
        }

        /// <summary>
        /// The workspace type name the stored session keeps for this workspace; by default its
        /// logical type name.
        /// </summary>
        protected virtual string GetLogicalTypeNameForPersistence()
        {
            return LogicalTypeName;
        }

        protected virtual void OnBeforeToDto()
        {
        }

        protected virtual void OnAfterToDto()
        {
        }

        protected virtual IEnumerable<FrameRestorationResult> OnAfterFromDto(IEnumerable<FrameRestorationResult> frames)
        {
            return frames;
        }

        /// <summary>
        /// Adds the frames restored without error. The restoration succeeds when at least one frame
        /// was restored; the failed frames' issues are reported.
        /// </summary>
        protected virtual WorkspaceRestorationResult RestoreFrames(IEnumerable<FrameRestorationResult> frames)
        {
            var results = (frames ?? Enumerable.Empty<FrameRestorationResult>()).Where(result => result != null).ToList();
            var validFrames = results.Where(result => !result.HasError).Select(result => result.Frame).ToList();
            var issues = results.Where(result => result.HasError)
                                .Select(result => result.Issue ?? WorkspaceRestorationIssue.Unknown)
                                .Distinct()
                                .ToList();

            if (validFrames.Count == 0)
            {
                if (!issues.Contains(WorkspaceRestorationIssue.NoValidFramesFound))
                {
                    issues.Add(WorkspaceRestorationIssue.NoValidFramesFound);
                }

                return new WorkspaceRestorationResult(false, issues);
            }

            _mediaFrames.AddRange(validFrames);
            return new WorkspaceRestorationResult(true, issues);
        }

        #endregion

        #region Export

        /// <summary>
        /// The base offers no exportable views, so there is nothing to render.
        /// </summary>
        public virtual BitmapSource RenderExportableImageView(ExportableImageViewInfo viewInfo, Size desiredSize, VisualScaling overlayScalingFactor, out double? resolution)
        {
            resolution = null;
            return null;
        }

        #endregion

        #region Memory

        /// <summary>
        /// Whether the memory adding the media costs (<see cref="CalcAddMemCost"/>) is available.
        /// </summary>
        protected bool IsEnoughMemoryAvailableToOpenMedia(IEnumerable<IMediaSummaryContainer> media)
        {
            var mediaList = (media ?? Enumerable.Empty<IMediaSummaryContainer>()).ToList();
            return IsEnoughMemoryAvailable(CalcAddMemCost(mediaList) ?? Enumerable.Empty<MemCostToken>());
        }

        /// <summary>
        /// Whether the memory loading the media costs is available; each medium counts once.
        /// </summary>
        protected bool IsEnoughMemoryAvailableToOpenMedia(IEnumerable<IMediaBaseModel> media)
        {
            var costs = (media ?? Enumerable.Empty<IMediaBaseModel>())
                .Where(medium => medium != null)
                .Distinct()
                .SelectMany(medium => medium.CalcLoadMemCost() ?? Enumerable.Empty<MemCostToken>())
                .ToList();
            return IsEnoughMemoryAvailable(costs);
        }

        /// <summary>
        /// The bytes the process can still use. A 64 bit process is not limited by its address
        /// space; a 32 bit one has 2 GB of which its private bytes are in use.
        /// </summary>
        protected virtual long GetAvailableMemoryInBytes()
        {
            return MediaWorkflowMemoryChecker.GetAvailableMemoryInBytes();
        }

        private bool IsEnoughMemoryAvailable(IEnumerable<MemCostToken> costs)
        {
            var total = MemCostToken.Sum(costs);
            var isEnough = total.LoadPeakCostInByte <= GetAvailableMemoryInBytes();
            if (!isEnough)
            {
                Logger?.Warn("Not enough memory available for the workspace (" + LogicalTypeName + "): " + total);
            }

            return isEnough;
        }

        #endregion

        #region Frame changes

        /// <summary>
        /// Called after the current frame changed.
        /// </summary>
        protected virtual void CurrentMediaFrameChanged(IMediaFrameModel oldCurrentMediaFrame, IMediaFrameModel newCurrentMediaFrame)
        {
        }

        /// <summary>
        /// Makes <see cref="Media"/> the distinct media the frames show.
        /// </summary>
        protected virtual void UpdateMedia()
        {
            var media = _mediaFrames.Select(frame => frame.MediaRoot).Where(medium => medium != null).Distinct().ToList();
            if (media.SequenceEqual(_media))
            {
                return;
            }

            using (_media.BeginBulkChange())
            {
                _media.Clear();
                _media.AddRange(media);
            }
        }

        /// <summary>
        /// When the current frame left the workspace, the first remaining frame (or none) becomes
        /// the current one.
        /// </summary>
        private void OnMediaFramesChanged()
        {
            UpdateMedia();
            RaisePropertyChanged(nameof(MediaFrames));

            if (_currentMediaFrame != null && !_mediaFrames.Contains(_currentMediaFrame))
            {
                CurrentMediaFrame = _mediaFrames.FirstOrDefault();
            }
        }

        #endregion
    }
}
