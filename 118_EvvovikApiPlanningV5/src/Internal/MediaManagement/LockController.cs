using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using Evvovik.Api.Planning.V5.Runtime.Media;
using LockLevel = VelnoLin.Services.ReadWriteLockService.Contracts.LockLevel;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    /// <summary>
    /// Holds the write locks the planning workspaces take on their media. A lock on an object is acquired once and
    /// counted per holder (a workspace, by its Guid); it is released when no holder is left.
    /// </summary>
    internal class LockController
    {
        private readonly ILocker _locker;
        private readonly object _sync = new object();
        private readonly Dictionary<Guid, LockArtifact> _artifacts = new Dictionary<Guid, LockArtifact>();
        private readonly Dictionary<Guid, ILockContainer> _containers = new Dictionary<Guid, ILockContainer>();

        public LockController(ILocker locker)
        {
            _locker = locker;
        }

        public event EventHandler<LockEventArgs> LocksAcquired;

        public event EventHandler<LockEventArgs> LocksReleased;

        /// <summary>
        /// Locks all <paramref name="lockGuids"/> for <paramref name="initiator"/>; throws
        /// <see cref="ObjectLockedException"/> (holding none of them) when another station holds one.
        /// Returns for each Guid the action that gives this holder's lock back.
        /// </summary>
        public IDictionary<Guid, Action> AcquireLocks(Guid initiator, IEnumerable<Guid> initiatorRelevantGuids, IEnumerable<Guid> lockGuids, LockType lockType, Guid? patientGuid)
        {
            var guids = lockGuids.Distinct().ToList();
            lock (_sync)
            {
                var newGuids = guids.Where(guid => !_containers.ContainsKey(guid)).ToList();
                if (newGuids.Count > 0)
                {
                    try
                    {
                        var container = _locker.Acquire(newGuids.Select(guid => new LockRequest(guid, LockLevel.WriteLock, lockType, patientGuid)).ToList());
                        var shared = new SharedContainer(container, newGuids.Count);
                        foreach (var guid in newGuids)
                        {
                            _containers[guid] = shared;
                        }
                    }
                    catch (LockException exception)
                    {
                        throw new ObjectLockedException(exception.Message);
                    }
                }

                foreach (var guid in guids)
                {
                    if (!_artifacts.TryGetValue(guid, out var artifact))
                    {
                        artifact = new LockArtifact(guid);
                        _artifacts[guid] = artifact;
                    }

                    artifact.IncrementReferenceCount(initiator);
                }
            }

            LocksAcquired?.Invoke(this, new LockEventArgs(initiator, LockEventType.Acquire, initiatorRelevantGuids, guids));
            return guids.ToDictionary(guid => guid, guid => (Action)(() => ReleaseLocks(initiator, new[] { guid }, new[] { guid })));
        }

        /// <summary>
        /// Gives back the locks <paramref name="initiator"/> holds on <paramref name="lockGuids"/>.
        /// </summary>
        public void ReleaseLocks(Guid initiator, IEnumerable<Guid> initiatorRelevantGuids, IEnumerable<Guid> lockGuids)
        {
            var guids = lockGuids.Distinct().ToList();
            lock (_sync)
            {
                foreach (var guid in guids)
                {
                    if (!_artifacts.TryGetValue(guid, out var artifact))
                    {
                        continue;
                    }

                    artifact.DecrementReferenceCount(initiator);
                    if (artifact.TotalReferencesCount > 0)
                    {
                        continue;
                    }

                    _artifacts.Remove(guid);
                    if (_containers.TryGetValue(guid, out var container))
                    {
                        _containers.Remove(guid);
                        container.Dispose();
                    }
                }
            }

            LocksReleased?.Invoke(this, new LockEventArgs(initiator, LockEventType.Release, initiatorRelevantGuids, guids));
        }

        /// <summary>
        /// One acquisition of several locks: disposed (all released) when every Guid of it was given back.
        /// </summary>
        private sealed class SharedContainer : ILockContainer
        {
            private readonly ILockContainer _container;
            private int _count;

            public SharedContainer(ILockContainer container, int count)
            {
                _container = container;
                _count = count;
            }

            public void Dispose()
            {
                if (--_count == 0)
                {
                    _container.Dispose();
                }
            }
        }
    }
}
