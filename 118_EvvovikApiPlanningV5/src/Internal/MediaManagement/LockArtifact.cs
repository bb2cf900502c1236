using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    /// <summary>
    /// Class to have a unique lock count for different lock guids.
    /// A lock will exist as long as the lock has at least one reference.
    /// </summary>
    internal sealed class LockArtifact
    {
        public LockArtifact(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        /// <summary>
        /// Sum over all holders, e.g. counts 2 and 1 give 3; zero when no holder remains, since
        /// empty entries are removed.
        /// </summary>
        public int TotalReferencesCount => _lockCountReferences.Values.Sum();

        private readonly Dictionary<Guid, int> _lockCountReferences = new Dictionary<Guid, int>();

        public void IncrementReferenceCount(Guid guid)
        {
            _lockCountReferences[guid] =
                (_lockCountReferences.ContainsKey(guid) ? _lockCountReferences[guid] : 0) + 1;
        }

        public void DecrementReferenceCount(Guid guid)
        {
            // Decrementing an unknown holder is ignored, so counts never go negative.
            if (!_lockCountReferences.ContainsKey(guid))
                return;

            _lockCountReferences[guid] = _lockCountReferences[guid] - 1;
            // Drop the holder at zero so it no longer appears in the dictionary and the total
            // stays a plain sum.
            if(_lockCountReferences[guid] <= 0)
                _lockCountReferences.Remove(guid);
        }
    }
}
