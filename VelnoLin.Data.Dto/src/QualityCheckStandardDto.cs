using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A standard a quality check follows.
    /// </summary>
    public class QualityCheckStandardDto : ActiveDtoStandardBase
    {
        public virtual string Name { get; set; }
    }
}
