using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A stored workspace of a media session with its frames.
    /// </summary>
    public class MediaWorkspaceDto : DtoStandardBase
    {
        public virtual string Title { get; set; }

        public virtual DateTime CreationTimeStamp { get; set; }

        public virtual DateTime LastModified { get; set; }

        public virtual string PreviewLocation { get; set; }

        public virtual string PreviewFile { get; set; }

        /// <summary>
        /// Null unless it is loaded or assigned; nothing here creates the list.
        /// </summary>
        public virtual IList<MediaFrameDto> MediaFrameDtos { get; set; }

        /// <summary>
        /// Free text; no set of allowed values is enforced here.
        /// </summary>
        public virtual string WorkspaceType { get; set; }

        public virtual string WorkspaceCategory { get; set; }
    }
}
