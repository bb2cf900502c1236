using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Operation
{
    /// <summary>
    /// The patient data path an operation produced, or the impediment that stopped it.
    /// </summary>
    public class PatientPDataPathOperationResultDto
    {
        public virtual string PDataPath { get; set; }

        public virtual ImpedimentDto Impediment { get; set; }
    }
}
