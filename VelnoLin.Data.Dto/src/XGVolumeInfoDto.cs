using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// Where the chunks of a volume are stored and the reconstruction parameters it was made with.
    /// </summary>
    public class XGVolumeInfoDto
    {
        public virtual string[] ChunkPaths { get; set; }

        public virtual string FbpParamsXml { get; set; }
    }
}
