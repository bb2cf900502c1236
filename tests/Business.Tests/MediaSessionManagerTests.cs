using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The media session manager over an in-memory session store. Workspaces and frames carry WPF members that Mono
    /// cannot load, so the sessions here hold none; the stored workspaces the restore meets cannot be shown.
    /// </summary>
    public class MediaSessionManagerTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with an empty store, no
        /// media and no foreign locks.
        /// </summary>
        private readonly Guid _patientGuid = Guid.NewGuid();
        private readonly HashSet<Guid> _storedMedia = new HashSet<Guid>();
        private readonly FakeSessionStore _store = new FakeSessionStore();
        private readonly List<ILockInfo> _locksOfOthers = new List<ILockInfo>();
        private readonly OwsEventAggregator _eventAggregator = new OwsEventAggregator();
        private readonly MediaSessionManager _manager;

        public MediaSessionManagerTests()
        {
            var patient = ProxyFake<IPatientModel>.Create(("get_Guid", _ => _patientGuid));
            var registration = ProxyFake<IPatientRegistrationManager>.Create(("get_RegisteredPatient", _ => patient));
            var prototype = ProxyFake<IMediaWorkspacePrototype>.Create(("get_LogicalTypeName", _ => "Test"));
            // "Test" is the only workspace type the catalog knows, so a stored workspace of any
            // other type cannot be restored.
            var workspaceManager = ProxyFake<IMediaWorkspaceManager>.Create(("get_MediaWorkspaceCatalog", _ => new[] { prototype }));
            // Only GUIDs in _storedMedia yield summaries. The set stays empty, so every medium a
            // stored frame names reads as deleted.
            var gateway = ProxyFake<IMediaSummaryGateway>.Create(("GetSummarySet", args => new SummarySet(
                ((IEnumerable<Guid>)args[0]).Where(_storedMedia.Contains).Select(Summary))));
            var builder = ProxyFake<IMediaSummaryContainerBuilder>.Create(("BuildContainer", args =>
                ((IEnumerable<IMediaSummary>)args[0]).Select(summary => (IMediaSummaryContainer)new Container(summary)).ToList()));
            // Only locks of others on the instances asked about are returned, and args[1] carries
            // those instances.
            var lockManager = ProxyFake<ILockManager>.Create(("TryGetHeldLocks", args =>
                (IList<ILockInfo>)_locksOfOthers.Where(info => ((IEnumerable<Guid>)args[1]).Contains(info.InstanceId)).ToList()));

            _manager = new MediaSessionManager(() => _store, () => registration, () => workspaceManager, () => gateway, () => builder,
                () => lockManager, _eventAggregator, ProxyFake<ILoggerService>.Create(("GetLogger", _ => ProxyFake<ILogger>.Create())));
        }

        [Fact]
        public void SaveAs_Close_Restore_BringsBackTheTitledSession()
        {
            var session = _manager.GetOrCreateCurrentMediaSession();
            Assert.Same(session, _manager.GetOrCreateCurrentMediaSession());
            Assert.True(session.IsAnonymous);
            Assert.False(_manager.IsCurrentSessionSaved);

            // The title is trimmed, so it is stored as "Implant planning".
            _manager.SaveCurrentMediaSessionAs(" Implant planning ", false);

            Assert.True(_manager.IsCurrentSessionSaved);
            var summary = Assert.Single(_manager.GetSessionsForPatient(_patientGuid));
            Assert.Equal(session.Guid, summary.Guid);
            Assert.Equal("Implant planning", summary.Title);
            Assert.False(summary.IsAnonymousSession);

            _manager.CloseCurrentMediaSession();
            Assert.Null(_manager.CurrentMediaSession);

            var result = _manager.RestoreMediaSession(summary.Guid);

            Assert.True(result.Success);
            Assert.Empty(result.Issues);
            Assert.True(_manager.IsCurrentSessionSaved);
            var restored = _manager.CurrentMediaSession;
            Assert.NotSame(session, restored);
            Assert.Equal(summary.Guid, restored.Guid);
            Assert.Equal("Implant planning", restored.Title);
            // The restored session is a new object. It carries the MediaSessionId the store handed
            // out on the save, which is never 0.
            Assert.Equal(session.MediaSessionId, restored.MediaSessionId);
            Assert.NotEqual(0, restored.MediaSessionId);
        }

        [Fact]
        public void Restore_ReportsWorkspacesOfUnknownTypeOrWithoutMedia_AndFailsWhenNoneIsLeft()
        {
            var mediumGuid = Guid.NewGuid();
            var stored = new MediaSessionDto
            {
                Guid = Guid.NewGuid(),
                PatientGuid = _patientGuid,
                Title = "Endo",
                MediaWorkspaceDtos = new List<MediaWorkspaceDto>
                {
                    new MediaWorkspaceDto { Guid = Guid.NewGuid(), WorkspaceType = "Retired", MediaFrameDtos = new List<MediaFrameDto>() },
                    new MediaWorkspaceDto { Guid = Guid.NewGuid(), WorkspaceType = "Test", MediaFrameDtos = new List<MediaFrameDto> { new MediaFrameDto { MediaBaseGuid = mediumGuid } } }
                }
            };
            // This goes straight to the store, bypassing the manager. The store hands out key 1 to
            // the session and keys 2 and 3 to the workspaces.
            _store.Save(stored);

            var result = _manager.RestoreMediaSession(stored.Guid);

            Assert.False(result.Success);
            // The order is asserted: the unknown "Retired" type comes first, then the medium
            // missing from _storedMedia, and then no workspace is left at all.
            Assert.Equal(new[] { WorkspaceRestorationIssue.LayoutConfigurationNotAvailable, WorkspaceRestorationIssue.DeletedMedia, WorkspaceRestorationIssue.NoValidFramesFound },
                result.Issues);
            // A failed restore still makes the session current, with no workspaces and unsaved.
            Assert.Equal(stored.Guid, _manager.CurrentMediaSession.Guid);
            Assert.Empty(_manager.CurrentMediaSession.OpenMediaWorkspaces);
            Assert.False(_manager.IsCurrentSessionSaved);
        }

        [Fact]
        public void SaveAs_UnderTheTitleOfAnotherStoredSession_NeedsOverwriteAndThenReplacesIt()
        {
            _manager.GetOrCreateCurrentMediaSession();
            _manager.SaveCurrentMediaSessionAs("Ortho", false);
            var firstGuid = _manager.CurrentMediaSession.Guid;
            _manager.CloseCurrentMediaSession();

            var second = _manager.GetOrCreateCurrentMediaSession();
            // Titles collide after trimming and regardless of case, so without overwrite "ortho "
            // is refused and the store stays unchanged.
            Assert.Throws<InvalidOperationException>(() => _manager.SaveCurrentMediaSessionAs("ortho ", false));
            Assert.Equal(new[] { firstGuid }, _manager.GetSessionsForPatient(_patientGuid).Select(summary => summary.Guid));

            // Overwriting removes the first session; the stored one keeps the second session's
            // GUID and the new trimmed title.
            _manager.SaveCurrentMediaSessionAs("ortho ", true);

            var summary = Assert.Single(_manager.GetSessionsForPatient(_patientGuid));
            Assert.Equal(second.Guid, summary.Guid);
            Assert.Equal("ortho", summary.Title);
        }

        [Fact]
        public void Save_KeepsAnAnonymousSessionAnonymous_SaveAsNamesItInPlace_AndANewTitleOfANamedSessionMakesACopy()
        {
            var session = _manager.GetOrCreateCurrentMediaSession();
            _manager.SaveCurrentMediaSession();
            var anonymous = Assert.Single(_manager.GetSessionsForPatient(_patientGuid));
            Assert.True(anonymous.IsAnonymousSession);

            // Naming an anonymous session keeps its GUID rather than making a copy.
            _manager.SaveCurrentMediaSessionAs("Check-up", false);
            var named = Assert.Single(_manager.GetSessionsForPatient(_patientGuid));
            Assert.Equal(anonymous.Guid, named.Guid);
            Assert.False(named.IsAnonymousSession);

            _manager.SaveCurrentMediaSessionAs("Check-up 2", false);

            // The current session object itself takes the copy's new GUID, while the stored
            // "Check-up" keeps the old one.
            Assert.NotEqual(named.Guid, session.Guid);
            // Sorted, because the order the store returns is not relied on.
            Assert.Equal(new[] { "Check-up", "Check-up 2" }, _manager.GetSessionsForPatient(_patientGuid).Select(summary => summary.Title).OrderBy(title => title));
        }

        [Fact]
        public void Close_EndsTheCurrentSession_AndTheNextOneIsNew()
        {
            var changes = new List<Tuple<IMediaSessionModel, IMediaSessionModel>>();
            _eventAggregator.GetEvent<SessionEvents.CurrentMediaSessionChangedEvent>()
                            .Subscribe(args => changes.Add(Tuple.Create(args.OldValue, args.NewValue)), OwsThreadOption.PublisherThread, true);
            var session = _manager.GetOrCreateCurrentMediaSession();
            _manager.SaveCurrentMediaSession();

            _manager.CloseCurrentMediaSession();

            Assert.Null(_manager.CurrentMediaSession);
            Assert.False(_manager.IsCurrentSessionSaved);
            Assert.Throws<InvalidOperationException>(() => _manager.SaveCurrentMediaSession());
            var next = _manager.GetOrCreateCurrentMediaSession();
            Assert.NotEqual(session.Guid, next.Guid);
            // A session that has never been saved has MediaSessionId 0.
            Assert.Equal(0, next.MediaSessionId);
            // The events are creating, closing and creating again, each with the previous and the
            // new session.
            Assert.Equal(new[] { Tuple.Create((IMediaSessionModel)null, session), Tuple.Create(session, (IMediaSessionModel)null), Tuple.Create((IMediaSessionModel)null, next) }, changes);
        }

        [Fact]
        public void ASessionWriteLockedByAnotherStation_IsReportedAndCannotBeDeleted()
        {
            _manager.GetOrCreateCurrentMediaSession();
            _manager.SaveCurrentMediaSessionAs("Surgery", false);
            var sessionGuid = _manager.CurrentMediaSession.Guid;
            // The current session cannot be deleted.
            Assert.Throws<InvalidOperationException>(() => _manager.DeleteSession(sessionGuid));
            _manager.CloseCurrentMediaSession();

            _locksOfOthers.Add(LockOf(sessionGuid, LockLevel.Read));
            // A read lock held elsewhere does not count. The lookup is by title regardless of
            // case.
            Assert.False(_manager.IsSessionExclusivelyOrWriteLockedOnAnotherStation(_patientGuid, "SURGERY"));

            _locksOfOthers.Add(LockOf(sessionGuid, LockLevel.ReadWrite));
            Assert.True(_manager.IsSessionExclusivelyOrWriteLockedOnAnotherStation(_patientGuid, "SURGERY"));
            // A read-write lock held elsewhere blocks deleting and makes a restore report
            // NoLockAcquired.
            Assert.Throws<LockException>(() => _manager.DeleteSession(sessionGuid));
            Assert.Equal(new[] { WorkspaceRestorationIssue.NoLockAcquired }, _manager.RestoreMediaSession(sessionGuid).Issues);
            _manager.CloseCurrentMediaSession();

            _locksOfOthers.Clear();
            _manager.DeleteSession(sessionGuid);
            Assert.Empty(_manager.GetSessionsForPatient(_patientGuid));
        }

        [Fact]
        public async Task LastSession_IsTheOneOpenedLast()
        {
            _manager.GetOrCreateCurrentMediaSession();
            _manager.SaveCurrentMediaSessionAs("First", false);
            var first = _manager.CurrentMediaSession.Guid;
            _manager.CloseCurrentMediaSession();
            _manager.GetOrCreateCurrentMediaSession();
            _manager.SaveCurrentMediaSessionAs("Second", false);
            _manager.CloseCurrentMediaSession();
            // The pause makes the restore's opening time later than the earlier saves, so the two
            // times cannot tie.
            Thread.Sleep(20);

            _manager.RestoreMediaSession(first);

            var last = await _manager.TryGetLastSessionAsync(_patientGuid, false, CancellationToken.None);
            Assert.Equal(first, last.Guid);
            // A patient without sessions gives null.
            Assert.Null(await _manager.TryGetLastSessionAsync(Guid.NewGuid(), false, CancellationToken.None));
        }

        private IMediaSummary Summary(Guid guid)
        {
            return ProxyFake<IMediaSummary>.Create(("get_Guid", _ => guid), ("get_PatientGuid", _ => _patientGuid));
        }

        private static ILockInfo LockOf(Guid instance, LockLevel level)
        {
            return ProxyFake<ILockInfo>.Create(("get_InstanceId", _ => instance), ("get_Level", _ => level), ("get_Owner", _ => "OTHER-STATION"));
        }

        private sealed class SummarySet : IMediaSummarySet
        {
            public SummarySet(IEnumerable<IMediaSummary> summaries) => Summaries = summaries.ToList();
            public IReadOnlyList<IMediaSummary> Summaries { get; }
            /// <summary>
            /// Every summary counts as complete.
            /// </summary>
            public IMediaSummarySet OnlyStateComplete() => this;
        }

        private sealed class Container : IMediaSummaryContainer
        {
            public Container(IMediaSummary info) => Info = info;
            public IMediaSummary Info { get; }
            public IEnumerable<IMediaSummary> GetContainingSummaries() => new[] { Info };
            public IMediaSummaryContainerContext ContainerContext => null;
        }

        /// <summary>
        /// Stores sessions in memory; keys are handed out on the first save.
        /// </summary>
        private sealed class FakeSessionStore : IMediaSessionDataService, IDataServiceBase<MediaSessionDto>
        {
            private readonly List<MediaSessionDto> _sessions = new List<MediaSessionDto>();
            private int _nextKey = 1;

            public IList<MediaSessionDto> GetAllByPatientGuid(Guid patientGuid, int pageIndex, int pageSize, bool includeDeleted)
            {
                return _sessions.Where(session => session.PatientGuid == patientGuid && (includeDeleted || !session.IsDeleted))
                                .Skip(pageIndex * pageSize).Take(pageSize).ToList();
            }

            public MediaSessionDto Save(MediaSessionDto item)
            {
                // Key 0 marks a session that was never stored.
                if (item.Key == 0)
                {
                    item.Key = _nextKey++;
                }

                // A null workspace list counts as empty.
                foreach (var workspace in item.MediaWorkspaceDtos ?? new List<MediaWorkspaceDto>())
                {
                    if (workspace.Key == 0)
                    {
                        workspace.Key = _nextKey++;
                    }
                }

                // Saving a known key replaces its entry, so each key is stored once.
                _sessions.RemoveAll(session => session.Key == item.Key);
                _sessions.Add(item);
                return item;
            }

            public void Delete(int key) => _sessions.RemoveAll(session => session.Key == key);

            /// <summary>
            /// The manager is not expected to call these members; a call to any of them fails the
            /// test.
            /// </summary>
            public Task<List<MediaSessionDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<MediaSessionDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<MediaSessionDto> GetByKeyAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<MediaSessionDto> SaveAsync(MediaSessionDto item, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task DeleteAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public List<MediaSessionDto> GetAll(int pageIndex, int pageSize) => throw new NotSupportedException();
            public MediaSessionDto GetByGuid(Guid guid) => throw new NotSupportedException();
            public MediaSessionDto GetByKey(int key) => throw new NotSupportedException();
        }
    }
}
