/*
 * Holds a media session's identifier, title, patient summary and examination workspaces exactly as
 * passed in, with no null checks and no copy of the collection.
 */
using System;
using System.Collections.Generic;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.MediaWorkspace;

namespace Evvovik.Api.Common.V2.MediaSession
{
    public class MediaSessionSnapshot
    {
        public MediaSessionSnapshot(
            Guid guid, string title, IReadOnlyCollection<MediaWorkspaceSnapshot> examinationWorkspaces,
            IPatientSummary patient)
        {
            Guid = guid;
            Title = title;
            ExaminationWorkspaces = examinationWorkspaces;
            Patient = patient;
        }

        /// <summary>
        /// Guid and Patient can be reassigned later; Title and ExaminationWorkspaces cannot.
        /// </summary>
        public Guid Guid { get; set; }

        public string Title { get; }

        public IReadOnlyCollection<MediaWorkspaceSnapshot> ExaminationWorkspaces { get; }

        public IPatientSummary Patient { get; set; }
    }
}
