using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// The open workspaces of a patient's media session and the one the user works in. A session
    /// without title is anonymous: it is stored without asking the user. <see cref="MediaSessionId"/>
    /// is the database key of the stored session, 0 while it was never stored.
    /// </summary>
    public class MediaSessionModel : NotifyPropertyChangedBase, IMediaSessionModel
    {
        private readonly ChangeActionList<IMediaWorkspaceModel> _openMediaWorkspaces;
        private readonly ChangeActionList<IMediaFrameModel> _mediaFrames;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly Func<IEnumerable<IMediaWorkspacePrototype>> _workspaceCatalog;

        private IMediaWorkspaceModel _currentMediaWorkspace;
        private Guid _guid;
        private string _title;
        private int _mediaSessionId;

        /// <param name="workspaceCatalog">The prototypes new workspaces are made from; may be null (then
        /// media go to open workspaces or to the prototype a selection names only).</param>
        /// <param name="eventAggregator">Receives the current workspace changes; may be null.</param>
        public MediaSessionModel(Guid guid, Guid patientGuid, string title, DateTime creationTimeStamp, int mediaSessionId,
            Func<IEnumerable<IMediaWorkspacePrototype>> workspaceCatalog, IOwsEventAggregator eventAggregator)
        {
            _guid = guid;
            PatientGuid = patientGuid;
            _title = title;
            CreationTimeStamp = creationTimeStamp;
            _mediaSessionId = mediaSessionId;
            _workspaceCatalog = workspaceCatalog;
            _eventAggregator = eventAggregator;
            _mediaFrames = new ChangeActionList<IMediaFrameModel>(() => RaisePropertyChanged(nameof(MediaFrames)));
            _openMediaWorkspaces = new ChangeActionList<IMediaWorkspaceModel>(OnOpenMediaWorkspacesChanged);
        }

        public Guid Guid => _guid;

        /// <summary>
        /// The patient the session belongs to.
        /// </summary>
        public Guid PatientGuid { get; }

        public string Title
        {
            get { return _title; }
            internal set
            {
                if (CompareSetRaiseProperty(ref _title, value))
                {
                    RaisePropertyChanged(nameof(IsAnonymous));
                }
            }
        }

        public bool IsAnonymous => string.IsNullOrWhiteSpace(_title);

        public DateTime CreationTimeStamp { get; private set; }

        public int MediaSessionId
        {
            get { return _mediaSessionId; }
            internal set { CompareSetRaiseProperty(ref _mediaSessionId, value); }
        }

        public IOwsReadOnlyList<IMediaWorkspaceModel> OpenMediaWorkspaces => _openMediaWorkspaces;

        /// <summary>
        /// The frames of all open workspaces.
        /// </summary>
        public IOwsReadOnlyList<IMediaFrameModel> MediaFrames => _mediaFrames;

        /// <summary>
        /// Null or one of <see cref="OpenMediaWorkspaces"/>; a change is published as
        /// <see cref="CurrentMediaWorkspaceChangedEvent"/>.
        /// </summary>
        public IMediaWorkspaceModel CurrentMediaWorkspace
        {
            get { return _currentMediaWorkspace; }
            set
            {
                if (value != null && !_openMediaWorkspaces.Contains(value))
                {
                    throw new ArgumentException("The current workspace must be an open workspace of the session.", nameof(value));
                }

                var oldWorkspace = _currentMediaWorkspace;
                if (CompareSetRaiseProperty(ref _currentMediaWorkspace, value))
                {
                    _eventAggregator?.GetEvent<CurrentMediaWorkspaceChangedEvent>().Publish(new CurrentMediaWorkspaceChangedEventArgs(this, oldWorkspace, value));
                }
            }
        }

        /// <summary>
        /// Opens the workspace in the session (once) and makes it the current one.
        /// </summary>
        public void Add(IMediaWorkspaceModel workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }

            if (!_openMediaWorkspaces.Contains(workspace))
            {
                workspace.PropertyChanged += OnWorkspacePropertyChanged;
                _openMediaWorkspaces.Add(workspace);
            }

            CurrentMediaWorkspace = workspace;
        }

        /// <summary>
        /// Closes the workspace and takes it out of the session. When it was the current one, the
        /// workspace before it (or the first one left) becomes current.
        /// </summary>
        public void Remove(IMediaWorkspaceModel workspace)
        {
            var index = workspace == null ? -1 : _openMediaWorkspaces.IndexOf(workspace);
            if (index < 0)
            {
                return;
            }

            workspace.OnClosing();
            workspace.PropertyChanged -= OnWorkspacePropertyChanged;
            _openMediaWorkspaces.Remove(workspace);

            if (ReferenceEquals(_currentMediaWorkspace, workspace))
            {
                CurrentMediaWorkspace = _openMediaWorkspaces.Count == 0 ? null : _openMediaWorkspaces[Math.Max(0, index - 1)];
            }

            workspace.OnClosed();
        }

        /// <summary>
        /// Closes every workspace of the session.
        /// </summary>
        public void Close()
        {
            foreach (var workspace in _openMediaWorkspaces.ToList())
            {
                Remove(workspace);
            }
        }

        /// <summary>
        /// Adds the media to the workspace the strategy selects (an open one that accepts them,
        /// else a new one from the prototypes) and makes it current.
        /// </summary>
        public bool TryAddMedia(IMediaWorkspaceSelectionStrategy selectionStrategy, IEnumerable<IMediaSummaryContainer> media,
            out IMediaWorkspaceModel mediaWorkspaceModel, out IEnumerable<IMediaFrameModel> frames)
        {
            mediaWorkspaceModel = null;
            frames = Enumerable.Empty<IMediaFrameModel>();

            var mediaList = (media ?? Enumerable.Empty<IMediaSummaryContainer>()).Where(container => container != null).ToList();
            if (mediaList.Count == 0)
            {
                return false;
            }

            var target = SelectWorkspace(selectionStrategy, workspace => CanAdd(workspace, mediaList), prototype => prototype.CanAdd(mediaList));
            if (target == null)
            {
                return false;
            }

            target.Add(mediaList, out frames);
            Add(target);
            mediaWorkspaceModel = target;
            return true;
        }

        /// <summary>
        /// As <see cref="TryAddMedia"/> for frames taken over from another workspace.
        /// </summary>
        public bool TryAddFrames(IMediaWorkspaceSelectionStrategy selectionStrategy, AddFramesContext addFramesContext, out IMediaWorkspaceModel mediaWorkspaceModel)
        {
            mediaWorkspaceModel = null;
            if (addFramesContext == null || addFramesContext.Frames.Count == 0)
            {
                return false;
            }

            var target = SelectWorkspace(selectionStrategy, workspace => (workspace as IMediaWorkspacePrototype)?.CanAdd(addFramesContext) == true, prototype => prototype.CanAdd(addFramesContext));
            if (target == null)
            {
                return false;
            }

            target.Add(addFramesContext, out _);
            Add(target);
            mediaWorkspaceModel = target;
            return true;
        }

        /// <summary>
        /// Whether a frame of the session is the given frame or shows the given medium.
        /// </summary>
        public bool IsMediaFrameInSession(object media)
        {
            if (media == null)
            {
                return false;
            }

            return _mediaFrames.Any(frame => ReferenceEquals(frame, media) || ReferenceEquals(frame.MediaRoot, media))
                   || _openMediaWorkspaces.Any(workspace => workspace.Media != null && workspace.Media.Contains(media));
        }

        /// <summary>
        /// Gives the session the identity of a new stored session (Save As of a stored session).
        /// </summary>
        internal void BecomeNewSession(Guid guid, DateTime creationTimeStamp)
        {
            _guid = guid;
            CreationTimeStamp = creationTimeStamp;
            MediaSessionId = 0;
            RaisePropertyChanged(nameof(Guid));
            RaisePropertyChanged(nameof(CreationTimeStamp));
        }

        /// <summary>
        /// A single-workspace selection names the open workspace or the prototype to use. The
        /// application's strategies choose among the open workspaces (current first) and the
        /// prototypes; without a strategy the open workspaces are looked at before the prototypes.
        /// </summary>
        private IMediaWorkspaceModel SelectWorkspace(IMediaWorkspaceSelectionStrategy selectionStrategy,
            Func<IMediaWorkspaceModel, bool> openWorkspaceAccepts, Func<IMediaWorkspacePrototype, bool> prototypeAccepts)
        {
            if (selectionStrategy is SingleMediaWorkspaceSelectionStrategy single)
            {
                if (single.Workspace is IMediaWorkspaceModel open && _openMediaWorkspaces.Contains(open))
                {
                    return openWorkspaceAccepts(open) ? open : null;
                }

                var namedPrototype = single.Workspace as IMediaWorkspacePrototype;
                return namedPrototype != null && prototypeAccepts(namedPrototype) ? namedPrototype.GetInstance() : null;
            }

            var openCandidates = new[] { _currentMediaWorkspace }.Concat(_openMediaWorkspaces).Where(workspace => workspace != null).Distinct().ToList();
            var catalog = _workspaceCatalog?.Invoke() ?? Enumerable.Empty<IMediaWorkspacePrototype>();
            var strategy = selectionStrategy as MediaWorkspaceSelectionStrategyBase ?? new OpenThenCatalogMediaWorkspaceSelectionStrategy();
            return strategy.SelectWorkspace(openCandidates, openWorkspaceAccepts, catalog, prototypeAccepts);
        }

        private static bool CanAdd(IMediaWorkspaceModel workspace, IEnumerable<IMediaSummaryContainer> media)
        {
            return (workspace as IMediaWorkspacePrototype)?.CanAdd(media) == true;
        }

        private void OnOpenMediaWorkspacesChanged()
        {
            UpdateMediaFrames();
            RaisePropertyChanged(nameof(OpenMediaWorkspaces));
        }

        private void OnWorkspacePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(IMediaWorkspaceModel.MediaFrames))
            {
                UpdateMediaFrames();
            }
        }

        private void UpdateMediaFrames()
        {
            var frames = _openMediaWorkspaces.SelectMany(workspace => workspace.MediaFrames ?? (IEnumerable<IMediaFrameModel>)Enumerable.Empty<IMediaFrameModel>()).ToList();
            if (frames.SequenceEqual(_mediaFrames))
            {
                return;
            }

            using (_mediaFrames.BeginBulkChange())
            {
                _mediaFrames.Clear();
                _mediaFrames.AddRange(frames);
            }
        }
    }
}
