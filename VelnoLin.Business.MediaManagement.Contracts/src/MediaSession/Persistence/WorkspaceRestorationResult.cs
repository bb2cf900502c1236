using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    /// <summary>
    /// The outcome of restoring a workspace or session: whether it succeeded and the issues met.
    /// </summary>
    public sealed class WorkspaceRestorationResult
    {
        public WorkspaceRestorationResult(bool success, IEnumerable<WorkspaceRestorationIssue> issues)
        {
            Success = success;
            Issues = (issues ?? Enumerable.Empty<WorkspaceRestorationIssue>()).ToList();
        }

        public bool Success { get; }

        public IReadOnlyCollection<WorkspaceRestorationIssue> Issues { get; }
    }
}
