using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A stored record that can also be switched inactive without being deleted.
    /// </summary>
    public class ActiveDtoStandardBase : DtoStandardBase
    {
        public virtual bool IsActive { get; set; }
    }
}
