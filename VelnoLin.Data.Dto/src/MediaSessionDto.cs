using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A stored media session of a patient with its workspaces.
    /// </summary>
    public class MediaSessionDto : DtoStandardBase
    {
        public virtual Guid PatientGuid { get; set; }

        public virtual string Title { get; set; }

        public virtual DateTime CreationTimeStamp { get; set; }

        public virtual DateTime LastModified { get; set; }

        public virtual DateTime RecentListDate { get; set; }

        public virtual string PreviewFile { get; set; }

        /// <summary>
        /// May be null, and nothing here checks that it refers to one of the workspaces in
        /// MediaWorkspaceDtos.
        /// </summary>
        public virtual Guid? CurrentMediaWorkspaceGuid { get; set; }

        public virtual IList<MediaWorkspaceDto> MediaWorkspaceDtos { get; set; }
    }
}
