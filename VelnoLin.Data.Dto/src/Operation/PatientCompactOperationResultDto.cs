using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Dto.Operation
{
    /// <summary>
    /// The patient an operation produced, or the impediments that stopped it.
    /// </summary>
    public class PatientCompactOperationResultDto
    {
        public virtual PatientCompactDto ResultValue { get; set; }

        public virtual IEnumerable<ImpedimentDto> Impediments { get; set; }
    }
}
