using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A medium with only its name, creation time and root node.
    /// </summary>
    public class MediaBaseSlimDto : DtoStandardBase
    {
        public virtual DateTime CreationTimeStamp { get; set; }

        public virtual string Name { get; set; }

        public virtual Guid RootNode { get; set; }
    }
}
