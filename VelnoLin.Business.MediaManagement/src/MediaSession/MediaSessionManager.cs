using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using CurrentMediaSessionChangedEventArgs = VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents.CurrentMediaSessionChangedEventArgs;
using DisplayCurrentMediaSessionChangedEvent = VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents.CurrentMediaSessionChangedEvent;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// Owns the current media session of the registered patient and the patient's stored sessions.
    /// A new session is anonymous (no title) and is stored as it is by
    /// <see cref="SaveCurrentMediaSession"/>; <see cref="SaveCurrentMediaSessionAs"/> gives it a title.
    /// While a stored session is current, this station holds a read/write lock on it, so other
    /// stations see it as locked (<see cref="IsSessionExclusivelyOrWriteLockedOnAnotherStation"/>).
    /// Sessions are stored through <see cref="IMediaSessionDataService"/>; a restored workspace gets
    /// its media again through the media summaries of the frames' media.
    /// </summary>
    public class MediaSessionManager : NotifyPropertyChangedBase, IMediaSessionManager
    {
        private readonly Func<IMediaSessionDataService> _dataService;
        private readonly Func<IPatientRegistrationManager> _patientRegistrationManager;
        private readonly Func<IMediaWorkspaceManager> _mediaWorkspaceManager;
        private readonly Func<IMediaSummaryGateway> _mediaSummaryGateway;
        private readonly Func<IMediaSummaryContainerBuilder> _mediaSummaryContainerBuilder;
        private readonly Func<ILockManager> _lockManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly object _sync = new object();

        private MediaSessionModel _currentMediaSession;
        private bool _isCurrentSessionSaved;
        private string _currentPreviewFile;
        private LockRequest _heldSessionLock;

        /// <summary>
        /// The services are asked for when first needed, so the manager can be built before they are
        /// registered.
        /// </summary>
        public MediaSessionManager(Func<IMediaSessionDataService> dataService, Func<IPatientRegistrationManager> patientRegistrationManager,
            Func<IMediaWorkspaceManager> mediaWorkspaceManager, Func<IMediaSummaryGateway> mediaSummaryGateway,
            Func<IMediaSummaryContainerBuilder> mediaSummaryContainerBuilder, Func<ILockManager> lockManager,
            IOwsEventAggregator eventAggregator, ILoggerService loggerService)
        {
            _dataService = dataService ?? throw new ArgumentNullException(nameof(dataService));
            _patientRegistrationManager = patientRegistrationManager ?? throw new ArgumentNullException(nameof(patientRegistrationManager));
            _mediaWorkspaceManager = mediaWorkspaceManager ?? throw new ArgumentNullException(nameof(mediaWorkspaceManager));
            _mediaSummaryGateway = mediaSummaryGateway ?? throw new ArgumentNullException(nameof(mediaSummaryGateway));
            _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder ?? throw new ArgumentNullException(nameof(mediaSummaryContainerBuilder));
            _lockManager = lockManager ?? throw new ArgumentNullException(nameof(lockManager));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _logger = (loggerService ?? throw new ArgumentNullException(nameof(loggerService))).GetLogger(GetType());
        }

        public IMediaSessionModel CurrentMediaSession => _currentMediaSession;

        /// <summary>
        /// True while the current session is stored as it is; any change of its workspaces or frames
        /// makes it false.
        /// </summary>
        public bool IsCurrentSessionSaved => _isCurrentSessionSaved;

        #region Current session

        /// <summary>
        /// The current session; a new anonymous one of the registered patient when there is none.
        /// </summary>
        public IMediaSessionModel GetOrCreateCurrentMediaSession()
        {
            lock (_sync)
            {
                if (_currentMediaSession == null)
                {
                    var patientGuid = _patientRegistrationManager().RegisteredPatient?.Guid ?? Guid.Empty;
                    var session = CreateSession(Guid.NewGuid(), patientGuid, null, DateTime.Now, 0);
                    _currentPreviewFile = null;
                    SetCurrentMediaSession(session, false);
                }

                return _currentMediaSession;
            }
        }

        /// <summary>
        /// Closes the workspaces of the current session and gives up its lock; unsaved changes are lost.
        /// </summary>
        public void CloseCurrentMediaSession()
        {
            lock (_sync)
            {
                var session = _currentMediaSession;
                if (session == null)
                {
                    return;
                }

                session.Close();
                ReleaseSessionLock();
                _currentPreviewFile = null;
                SetCurrentMediaSession(null, false);
            }
        }

        #endregion

        #region Stored sessions

        /// <summary>
        /// The stored sessions of the patient that are not deleted, the last changed first.
        /// </summary>
        public IEnumerable<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid)
        {
            return ReadSessions(patientGuid, false)
                .OrderByDescending(session => session.LastModified)
                .Select(ToSummary)
                .ToList();
        }

        /// <summary>
        /// The session of the patient opened or changed last, or null when there is none.
        /// </summary>
        public Task<MediaSessionSummary> TryGetLastSessionAsync(Guid patientGuid, bool includeDeleted, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var lastSession = ReadSessions(patientGuid, includeDeleted)
                    .OrderByDescending(session => session.RecentListDate > session.LastModified ? session.RecentListDate : session.LastModified)
                    .FirstOrDefault();
                return lastSession == null ? null : ToSummary(lastSession);
            }, cancellationToken);
        }

        /// <summary>
        /// Stores the current session under its title (an anonymous one stays anonymous).
        /// </summary>
        public void SaveCurrentMediaSession()
        {
            lock (_sync)
            {
                Save(GetCurrentSessionOrThrow());
            }
        }

        /// <summary>
        /// Stores the current session under the title. Another stored session of the patient with the
        /// title (compared ignoring case and surrounding blanks) is replaced when
        /// <paramref name="overwriteExisting"/> is set; otherwise the save is refused. A stored titled
        /// session saved under a new title is stored as a new session; the stored one stays.
        /// </summary>
        public void SaveCurrentMediaSessionAs(string title, bool overwriteExisting)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                throw new ArgumentException("A session needs a title to be saved as.", nameof(title));
            }

            lock (_sync)
            {
                var session = GetCurrentSessionOrThrow();
                var newTitle = title.Trim();

                var existing = ReadSessions(session.PatientGuid, false)
                    .FirstOrDefault(stored => stored.Guid != session.Guid && IsSameTitle(stored.Title, newTitle));
                if (existing != null)
                {
                    if (!overwriteExisting)
                    {
                        throw new InvalidOperationException("The patient already has a session titled '" + newTitle + "'.");
                    }

                    EnsureNotLockedByOtherStation(existing.Guid);
                }

                if (session.MediaSessionId != 0 && !session.IsAnonymous && !IsSameTitle(session.Title, newTitle))
                {
                    BecomeCopyOfStoredSession(session);
                }

                session.Title = newTitle;
                Save(session);

                // The replaced session goes only once the current one is stored under its title.
                if (existing != null)
                {
                    _dataService().Delete(existing.Key);
                    PublishPersistenceChanged(existing.PatientGuid, existing.Guid);
                }
            }
        }

        /// <summary>
        /// Stores the current session without title. A session stored under a title is stored as a new
        /// anonymous session; the titled one stays.
        /// </summary>
        public void SaveCurrentMediaSessionAsAnonymous()
        {
            lock (_sync)
            {
                var session = GetCurrentSessionOrThrow();
                if (session.MediaSessionId != 0 && !session.IsAnonymous)
                {
                    BecomeCopyOfStoredSession(session);
                }

                session.Title = null;
                Save(session);
            }
        }

        /// <summary>
        /// Makes the session (one this manager made) the current one again. Another session than the
        /// current one counts as not saved, as its changes since it was stored are unknown.
        /// </summary>
        public void SetCurrentMediaSession(IMediaSessionModel mediaSession)
        {
            lock (_sync)
            {
                if (ReferenceEquals(mediaSession, _currentMediaSession))
                {
                    return;
                }

                if (mediaSession != null && !(mediaSession is MediaSessionModel))
                {
                    throw new ArgumentException("Only a session of the media session manager can be made current.", nameof(mediaSession));
                }

                var session = (MediaSessionModel)mediaSession;
                ReleaseSessionLock();
                if (session != null && session.MediaSessionId != 0)
                {
                    TryHoldSessionLock(session);
                }

                SetCurrentMediaSession(session, false);
            }
        }

        /// <summary>
        /// Gives the stored session a new title; the current session takes it too when it is that one.
        /// </summary>
        public void RenameSession(Guid sessionGuid, string title)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                throw new ArgumentException("A session needs a title.", nameof(title));
            }

            lock (_sync)
            {
                var newTitle = title.Trim();
                var current = _currentMediaSession;
                var stored = FindStoredSession(sessionGuid);

                if (stored == null)
                {
                    if (current == null || current.Guid != sessionGuid)
                    {
                        throw new InvalidOperationException("There is no session " + sessionGuid + " to rename.");
                    }

                    current.Title = newTitle;
                }
                else
                {
                    EnsureNotLockedByOtherStation(sessionGuid);
                    stored.Title = newTitle;
                    _dataService().SaveSession(stored);

                    if (current != null && current.Guid == sessionGuid)
                    {
                        var wasSaved = _isCurrentSessionSaved;
                        current.Title = newTitle;
                        SetSaved(wasSaved);
                    }

                    PublishPersistenceChanged(stored.PatientGuid, sessionGuid);
                }

                _eventAggregator.GetEvent<SessionEvents.MediaSessionTitleChangedEvent>()
                    .Publish(new SessionTitleChangedArgs { SessionGuid = sessionGuid, NewSessionTitle = newTitle });
            }
        }

        /// <summary>
        /// Deletes the stored session; the current session cannot be deleted.
        /// </summary>
        public void DeleteSession(Guid sessionGuid)
        {
            lock (_sync)
            {
                if (_currentMediaSession != null && _currentMediaSession.Guid == sessionGuid)
                {
                    throw new InvalidOperationException("The current media session cannot be deleted.");
                }

                var stored = FindStoredSession(sessionGuid);
                if (stored == null)
                {
                    return;
                }

                EnsureNotLockedByOtherStation(sessionGuid);
                _dataService().Delete(stored.Key);
                PublishPersistenceChanged(stored.PatientGuid, sessionGuid);
            }
        }

        /// <summary>
        /// Makes the stored session the current one: each stored workspace is made again from its
        /// type's prototype and gets the media of its frames. What could not be restored is reported
        /// as issues; the restoration succeeds when a workspace was restored (or the session had none).
        /// The current session, when it is the given unsaved one, simply stays.
        /// </summary>
        public WorkspaceRestorationResult RestoreMediaSession(Guid sessionGuid)
        {
            lock (_sync)
            {
                var current = _currentMediaSession;
                if (current != null && current.Guid == sessionGuid && current.MediaSessionId == 0)
                {
                    return new WorkspaceRestorationResult(true, null);
                }

                var stored = FindStoredSession(sessionGuid);
                if (stored == null)
                {
                    _logger.Warn("The media session " + sessionGuid + " to restore is not stored.");
                    return new WorkspaceRestorationResult(false, new[] { WorkspaceRestorationIssue.Unknown });
                }

                if (current != null)
                {
                    current.Close();
                    ReleaseSessionLock();
                }

                var issues = new List<WorkspaceRestorationIssue>();
                var session = CreateSession(stored.Guid, stored.PatientGuid, stored.Title, stored.CreationTimeStamp, stored.Key);
                if (!TryHoldSessionLock(session))
                {
                    issues.Add(WorkspaceRestorationIssue.NoLockAcquired);
                }

                var storedWorkspaces = (stored.MediaWorkspaceDtos ?? new List<MediaWorkspaceDto>()).Where(workspace => workspace != null).ToList();
                var restoredWorkspaces = new List<Tuple<Guid, IMediaWorkspaceModel>>();
                foreach (var storedWorkspace in storedWorkspaces)
                {
                    var workspace = RestoreWorkspace(storedWorkspace, stored.PatientGuid, issues);
                    if (workspace != null)
                    {
                        session.Add(workspace);
                        restoredWorkspaces.Add(Tuple.Create(storedWorkspace.Guid, workspace));
                    }
                }

                var currentWorkspace = restoredWorkspaces.FirstOrDefault(restored => restored.Item1 == stored.CurrentMediaWorkspaceGuid)?.Item2
                                       ?? restoredWorkspaces.FirstOrDefault()?.Item2;
                if (currentWorkspace != null)
                {
                    session.CurrentMediaWorkspace = currentWorkspace;
                }

                _currentPreviewFile = stored.PreviewFile;
                SetCurrentMediaSession(session, issues.Count == 0);
                MarkOpened(stored);

                var success = storedWorkspaces.Count == 0 || restoredWorkspaces.Count > 0;
                return new WorkspaceRestorationResult(success, issues.Distinct());
            }
        }

        /// <summary>
        /// Whether another station holds a write or exclusive lock on the patient's stored session of
        /// that title (which it does while the session is open there).
        /// </summary>
        public bool IsSessionExclusivelyOrWriteLockedOnAnotherStation(Guid patientGuid, string title)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                return false;
            }

            var stored = ReadSessions(patientGuid, false).FirstOrDefault(session => IsSameTitle(session.Title, title));
            return stored != null && GetWriteLocksOfOtherStations(stored.Guid).Any();
        }

        #endregion

        #region Saving and restoring

        private void Save(MediaSessionModel session)
        {
            if (session.MediaSessionId != 0)
            {
                EnsureNotLockedByOtherStation(session.Guid);
            }

            var saved = _dataService().SaveSession(ToDto(session));
            session.MediaSessionId = saved.Key;

            var savedWorkspaces = (saved.MediaWorkspaceDtos ?? new List<MediaWorkspaceDto>()).Where(workspace => workspace != null).ToList();
            foreach (var workspace in session.OpenMediaWorkspaces.OfType<ISessionPersistenceAware>())
            {
                var savedWorkspace = savedWorkspaces.FirstOrDefault(candidate => candidate.Guid == workspace.Guid);
                if (savedWorkspace != null && savedWorkspace.Key != 0)
                {
                    workspace.UpdateKey(savedWorkspace.Key);
                }
            }

            TryHoldSessionLock(session);
            SetSaved(true);
            PublishPersistenceChanged(session.PatientGuid, session.Guid);
        }

        private MediaSessionDto ToDto(MediaSessionModel session)
        {
            var now = DateTime.Now;
            return new MediaSessionDto
            {
                Key = session.MediaSessionId,
                Guid = session.Guid,
                PatientGuid = session.PatientGuid,
                Title = session.IsAnonymous ? null : session.Title,
                CreationTimeStamp = session.CreationTimeStamp,
                LastModified = now,
                RecentListDate = now,
                PreviewFile = _currentPreviewFile,
                CurrentMediaWorkspaceGuid = session.CurrentMediaWorkspace?.Guid,
                MediaWorkspaceDtos = session.OpenMediaWorkspaces
                    .Where(workspace => workspace.ShouldBePersisted())
                    .Select(workspace => ToDto(workspace, session.CreationTimeStamp, now))
                    .ToList()
            };
        }

        private static MediaWorkspaceDto ToDto(IMediaWorkspaceModel workspace, DateTime creationTimeStamp, DateTime now)
        {
            return new MediaWorkspaceDto
            {
                Key = workspace.Key,
                Guid = workspace.Guid,
                Title = workspace.Title,
                WorkspaceType = workspace.LogicalTypeName,
                WorkspaceCategory = workspace.LogicalCategoryName,
                CreationTimeStamp = creationTimeStamp,
                LastModified = now,
                MediaFrameDtos = (workspace.MediaFrames ?? (IEnumerable<IMediaFrameModel>)new IMediaFrameModel[0])
                    .Where(frame => frame != null)
                    .Select(frame => new MediaFrameDto
                    {
                        Guid = frame.Guid,
                        MediaBaseGuid = frame.MediaRoot?.Guid,
                        Title = frame.Title,
                        FrameTypeQualifiedName = frame.GetType().AssemblyQualifiedName
                    })
                    .ToList()
            };
        }

        /// <summary>
        /// The workspace of the stored workspace's type with the media of its frames that are still
        /// the patient's; null (and the reason among the issues) when none can be shown.
        /// </summary>
        private IMediaWorkspaceModel RestoreWorkspace(MediaWorkspaceDto storedWorkspace, Guid patientGuid, List<WorkspaceRestorationIssue> issues)
        {
            try
            {
                var prototype = _mediaWorkspaceManager().MediaWorkspaceCatalog
                    .FirstOrDefault(candidate => candidate != null && candidate.LogicalTypeName == storedWorkspace.WorkspaceType);
                if (prototype == null)
                {
                    issues.Add(WorkspaceRestorationIssue.LayoutConfigurationNotAvailable);
                    return null;
                }

                var mediaGuids = StoredMediaFrames.MediaInFrameOrder(storedWorkspace);
                if (mediaGuids.Count == 0)
                {
                    issues.Add(WorkspaceRestorationIssue.NoValidFramesFound);
                    return null;
                }

                var summaries = (_mediaSummaryGateway().GetSummarySet(mediaGuids)?.Summaries ?? new IMediaSummary[0])
                    .Where(summary => summary != null)
                    .ToList();
                var available = summaries.Where(summary => !summary.IsDeleted).ToList();
                if (mediaGuids.Any(guid => available.All(summary => summary.Guid != guid)))
                {
                    issues.Add(WorkspaceRestorationIssue.DeletedMedia);
                }

                var moved = available.Where(summary => summary.PatientGuid.HasValue && summary.PatientGuid.Value != patientGuid).ToList();
                if (moved.Count > 0)
                {
                    issues.Add(WorkspaceRestorationIssue.MovedMedia);
                    available = available.Except(moved).ToList();
                }

                // The frames come back in the order they were stored in.
                available = available.OrderBy(summary => mediaGuids.IndexOf(summary.Guid)).ToList();
                var media = available.Count == 0
                    ? new List<IMediaSummaryContainer>()
                    : (_mediaSummaryContainerBuilder().BuildContainer(available) ?? Enumerable.Empty<IMediaSummaryContainer>()).ToList();
                if (media.Count == 0 || !prototype.CanAdd(media))
                {
                    issues.Add(WorkspaceRestorationIssue.NoValidFramesFound);
                    return null;
                }

                var workspace = prototype.GetInstance();
                workspace.Add(media, out var frames);
                if (storedWorkspace.Key != 0)
                {
                    workspace.UpdateKey(storedWorkspace.Key);
                }

                // The workspace keeps its stored identity (the session's current workspace names it),
                // and each frame the title it was stored with.
                if (storedWorkspace.Guid != Guid.Empty)
                {
                    workspace.UpdateGuid(storedWorkspace.Guid);
                }

                var restoredFrames = (frames ?? Enumerable.Empty<IMediaFrameModel>()).Where(frame => frame != null).ToList();
                var storedFrames = StoredMediaFrames.Match(storedWorkspace.MediaFrameDtos,
                    restoredFrames.Select(frame => Tuple.Create(frame.MediaRoot?.Guid, frame.GetType().AssemblyQualifiedName)));
                for (var index = 0; index < restoredFrames.Count; index++)
                {
                    if (storedFrames[index]?.Title != null)
                    {
                        restoredFrames[index].Title = storedFrames[index].Title;
                    }
                }

                return workspace;
            }
            catch (Exception exception)
            {
                _logger.Error("Restoring the workspace " + storedWorkspace.Guid + " (" + storedWorkspace.WorkspaceType + ") failed.", exception);
                issues.Add(WorkspaceRestorationIssue.Exception);
                return null;
            }
        }

        /// <summary>
        /// Notes in the store that the session was opened now (its place in the recent list).
        /// </summary>
        private void MarkOpened(MediaSessionDto stored)
        {
            try
            {
                stored.RecentListDate = DateTime.Now;
                _dataService().SaveSession(stored);
            }
            catch (Exception exception)
            {
                _logger.Warn("The opening of the media session " + stored.Guid + " could not be stored: " + exception.Message);
            }
        }

        /// <summary>
        /// The stored session keeps its title and content; the session becomes a new one whose
        /// workspaces are stored as new records.
        /// </summary>
        private void BecomeCopyOfStoredSession(MediaSessionModel session)
        {
            ReleaseSessionLock();
            _currentPreviewFile = null;
            session.BecomeNewSession(Guid.NewGuid(), DateTime.Now);
            foreach (var workspace in session.OpenMediaWorkspaces.OfType<ISessionPersistenceAware>())
            {
                workspace.ClearKey();
            }
        }

        #endregion

        #region Locks

        /// <summary>
        /// Throws <see cref="LockException"/> when another station holds a write or exclusive lock on the session.
        /// </summary>
        private void EnsureNotLockedByOtherStation(Guid sessionGuid)
        {
            var blockingLocks = GetWriteLocksOfOtherStations(sessionGuid);
            if (blockingLocks.Count > 0)
            {
                throw new LockException("The media session is in use on another station.", LockerValidationState.WriteLocked,
                    blockingLocks.Select(info => new BlockingLockInfo(info.InstanceId, info.Owner, info.Level)).ToList());
            }
        }

        private IList<ILockInfo> GetWriteLocksOfOtherStations(Guid sessionGuid)
        {
            return (_lockManager().TryGetHeldLocks(LockOwnerScope.Others, new[] { sessionGuid }) ?? new List<ILockInfo>())
                .Where(info => info != null && info.InstanceId == sessionGuid && info.Level >= LockLevel.Write)
                .ToList();
        }

        /// <summary>
        /// Takes the lock that marks the stored session as open on this station; false when it could not be had.
        /// </summary>
        private bool TryHoldSessionLock(MediaSessionModel session)
        {
            if (_heldSessionLock != null && _heldSessionLock.InstanceId == session.Guid)
            {
                return true;
            }

            ReleaseSessionLock();
            var request = new LockRequest(session.Guid, LockLevel.ReadWrite, LockType.Exclusive, session.PatientGuid);
            try
            {
                if (GetWriteLocksOfOtherStations(session.Guid).Any())
                {
                    return false;
                }

                _lockManager().AcquireLock(request);
                _heldSessionLock = request;
                return true;
            }
            catch (Exception exception)
            {
                _logger.Warn("The lock on the media session " + session.Guid + " could not be acquired: " + exception.Message);
                return false;
            }
        }

        private void ReleaseSessionLock()
        {
            var request = _heldSessionLock;
            if (request == null)
            {
                return;
            }

            _heldSessionLock = null;
            try
            {
                _lockManager().ReleaseLock(request);
            }
            catch (Exception exception)
            {
                _logger.Warn("The lock on the media session " + request.InstanceId + " could not be released: " + exception.Message);
            }
        }

        #endregion

        #region Helpers

        private MediaSessionModel CreateSession(Guid guid, Guid patientGuid, string title, DateTime creationTimeStamp, int key)
        {
            return new MediaSessionModel(guid, patientGuid, title, creationTimeStamp, key,
                () => _mediaWorkspaceManager().MediaWorkspaceCatalog, _eventAggregator);
        }

        private MediaSessionModel GetCurrentSessionOrThrow()
        {
            return _currentMediaSession ?? throw new InvalidOperationException("There is no current media session.");
        }

        private List<MediaSessionDto> ReadSessions(Guid patientGuid, bool includeDeleted)
        {
            return _dataService().GetAllByPatientGuid(patientGuid, includeDeleted)
                .Where(session => session != null && (includeDeleted || !session.IsDeleted))
                .ToList();
        }

        /// <summary>
        /// The stored session among those of the registered patient and of the current session's patient.
        /// </summary>
        private MediaSessionDto FindStoredSession(Guid sessionGuid)
        {
            var patientGuids = new List<Guid>();
            var registeredPatient = _patientRegistrationManager().RegisteredPatient;
            if (registeredPatient != null)
            {
                patientGuids.Add(registeredPatient.Guid);
            }

            if (_currentMediaSession != null && !patientGuids.Contains(_currentMediaSession.PatientGuid))
            {
                patientGuids.Add(_currentMediaSession.PatientGuid);
            }

            return patientGuids.SelectMany(patientGuid => ReadSessions(patientGuid, false))
                               .FirstOrDefault(session => session.Guid == sessionGuid);
        }

        private static bool IsSameTitle(string storedTitle, string title)
        {
            return string.Equals((storedTitle ?? string.Empty).Trim(), (title ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static MediaSessionSummary ToSummary(MediaSessionDto session)
        {
            return new MediaSessionSummary(session.Guid, session.PatientGuid, session.Title, string.IsNullOrWhiteSpace(session.Title),
                session.CreationTimeStamp, session.LastModified, session.RecentListDate, session.PreviewFile,
                (session.MediaWorkspaceDtos ?? new List<MediaWorkspaceDto>()).Where(workspace => workspace != null)
                    .Select(workspace => new MediaWorkspaceSummary(workspace.WorkspaceType)));
        }

        private void SetCurrentMediaSession(MediaSessionModel session, bool isSaved)
        {
            var oldSession = _currentMediaSession;
            if (oldSession != null)
            {
                oldSession.PropertyChanged -= OnCurrentSessionPropertyChanged;
            }

            _currentMediaSession = session;
            if (session != null)
            {
                session.PropertyChanged += OnCurrentSessionPropertyChanged;
            }

            SetSaved(isSaved);
            if (ReferenceEquals(oldSession, session))
            {
                return;
            }

            RaisePropertyChanged(nameof(CurrentMediaSession));
            _eventAggregator.GetEvent<SessionEvents.CurrentMediaSessionChangedEvent>().Publish(new CurrentMediaSessionChangedEventArgs(this, oldSession, session));
            _eventAggregator.GetEvent<DisplayCurrentMediaSessionChangedEvent>().Publish(new CurrentMediaSessionChangedEventArgs(this, oldSession, session));
        }

        private void SetSaved(bool isSaved)
        {
            if (_isCurrentSessionSaved == isSaved)
            {
                return;
            }

            _isCurrentSessionSaved = isSaved;
            RaisePropertyChanged(nameof(IsCurrentSessionSaved));
        }

        /// <summary>
        /// Opening, closing or changing workspaces, their frames or the title is a change to save.
        /// </summary>
        private void OnCurrentSessionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName)
                || e.PropertyName == nameof(IMediaSessionModel.OpenMediaWorkspaces)
                || e.PropertyName == nameof(IMediaSessionModel.MediaFrames)
                || e.PropertyName == nameof(IMediaSessionModel.Title))
            {
                SetSaved(false);
            }
        }

        private void PublishPersistenceChanged(Guid patientGuid, Guid sessionGuid)
        {
            _eventAggregator.GetEvent<SessionEvents.MediaSessionPersistanceChangedEvent>().Publish(new SessionPersistanceChangedArgs
            {
                PatientGuid = patientGuid,
                SessionGuid = sessionGuid,
                AffectsAvailableFunctionality = true,
                SendingStationName = Environment.MachineName
            });
        }

        #endregion
    }
}
