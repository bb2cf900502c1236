/*
 * Packages one lock event: the initiator, the event type, the affected guids, and those of the
 * initiator's relevant guids that are also among the affected ones. The constructor copies both
 * sequences into lists, and the properties expose them read-only.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    internal sealed class LockEventArgs : EventArgs
    {
        private readonly List<Guid> _guids;
        private readonly List<Guid> _initiatorRelevantGuids;
        private readonly Guid _initiator;
        private readonly LockEventType _lockEventType;

        public LockEventArgs(Guid initiator, LockEventType lockEventType, IEnumerable<Guid> initiatorRelevantGuids, IEnumerable<Guid> guids)
        {
            _initiator = initiator;
            _lockEventType = lockEventType;

            // A null sequence becomes an empty list, so Guids is never null.
            _guids = guids?.ToList() ?? new List<Guid>();
            // Keeps only the relevant guids that are also in the affected list; for example,
            // relevant {A, B} with affected {B, C} gives {B}.
            _initiatorRelevantGuids = initiatorRelevantGuids?.Where(guid => _guids.Contains(guid)).ToList() ?? new List<Guid>();
        }

        public Guid Initiator => _initiator;

        public LockEventType LockEventType => _lockEventType;

        public IReadOnlyList<Guid> InitiatorRelevantGuids => _initiatorRelevantGuids;

        public IReadOnlyList<Guid> Guids => _guids;
    }
}
