using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Owns the current media session of the registered patient and the stored sessions.
    /// </summary>
    public interface IMediaSessionManager
    {
        IMediaSessionModel CurrentMediaSession { get; }

        bool IsCurrentSessionSaved { get; }

        IMediaSessionModel GetOrCreateCurrentMediaSession();

        IEnumerable<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid);

        Task<MediaSessionSummary> TryGetLastSessionAsync(Guid patientGuid, bool includeDeleted, CancellationToken cancellationToken);

        void SaveCurrentMediaSession();

        void SaveCurrentMediaSessionAs(string title, bool overwriteExisting);

        void RenameSession(Guid sessionGuid, string title);

        void DeleteSession(Guid sessionGuid);

        void CloseCurrentMediaSession();

        WorkspaceRestorationResult RestoreMediaSession(Guid sessionGuid);

        bool IsSessionExclusivelyOrWriteLockedOnAnotherStation(Guid patientGuid, string title);
    }
}
