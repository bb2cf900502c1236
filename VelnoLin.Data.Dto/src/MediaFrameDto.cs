using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A frame of a media workspace that shows one medium.
    /// </summary>
    public class MediaFrameDto : DtoStandardBase
    {
        public virtual Guid? MediaBaseGuid { get; set; }

        public virtual string Title { get; set; }

        public virtual string FrameTypeQualifiedName { get; set; }
    }
}
