using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Operation
{
    /// <summary>
    /// A reason why an operation could not be carried out, named by its key.
    /// </summary>
    public class ImpedimentDto
    {
        public virtual string Key { get; set; }
    }
}
