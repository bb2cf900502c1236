using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Owns the current media session of the registered patient and the stored sessions.
    /// </summary>
    /// <remarks>
    /// Raises PropertyChanged when <see cref="CurrentMediaSession"/> or <see cref="IsCurrentSessionSaved"/> change.
    /// </remarks>
    public interface IMediaSessionManager : INotifyPropertyChanged
    {
        IMediaSessionModel CurrentMediaSession { get; }

        bool IsCurrentSessionSaved { get; }

        IMediaSessionModel GetOrCreateCurrentMediaSession();

        IEnumerable<MediaSessionSummary> GetSessionsForPatient(Guid patientGuid);

        Task<MediaSessionSummary> TryGetLastSessionAsync(Guid patientGuid, bool includeDeleted, CancellationToken cancellationToken);

        void SaveCurrentMediaSession();

        void SaveCurrentMediaSessionAs(string title, bool overwriteExisting);

        /// <summary>Saves the current session as an anonymous session (one without a title given by the user).</summary>
        void SaveCurrentMediaSessionAsAnonymous();

        /// <summary>Makes <paramref name="mediaSession"/> the current session again (for example after a save under another title).</summary>
        void SetCurrentMediaSession(IMediaSessionModel mediaSession);

        void RenameSession(Guid sessionGuid, string title);

        void DeleteSession(Guid sessionGuid);

        void CloseCurrentMediaSession();

        WorkspaceRestorationResult RestoreMediaSession(Guid sessionGuid);

        bool IsSessionExclusivelyOrWriteLockedOnAnotherStation(Guid patientGuid, string title);
    }
}
