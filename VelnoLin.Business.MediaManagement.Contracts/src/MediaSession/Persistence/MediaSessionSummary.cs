using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    /// <summary>
    /// The stored summary of a media session (title, dates and the kinds of its workspaces).
    /// </summary>
    public sealed class MediaSessionSummary
    {
        /// <summary>
        /// Only workspaces is checked for null; the strings and dates are kept exactly as given.
        /// </summary>
        public MediaSessionSummary(Guid guid, Guid patientGuid, string title, bool isAnonymousSession, DateTime creationTimeStamp, DateTime lastModified, DateTime lastOpened, string previewFilePath, IEnumerable<MediaWorkspaceSummary> workspaces)
        {
            Guid = guid;
            PatientGuid = patientGuid;
            Title = title;
            IsAnonymousSession = isAnonymousSession;
            CreationTimeStamp = creationTimeStamp;
            LastModified = lastModified;
            LastOpened = lastOpened;
            PreviewFilePath = previewFilePath;
            // A null argument becomes an empty list, and the sequence is copied, so later changes
            // to the caller's collection do not show here.
            Workspaces = (workspaces ?? Enumerable.Empty<MediaWorkspaceSummary>()).ToList();
        }

        public Guid Guid { get; }

        public Guid PatientGuid { get; }

        public string Title { get; }

        public bool IsAnonymousSession { get; }

        public DateTime CreationTimeStamp { get; }

        public DateTime LastModified { get; }

        public DateTime LastOpened { get; }

        public string PreviewFilePath { get; }

        public IReadOnlyList<MediaWorkspaceSummary> Workspaces { get; }
    }
}
