using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// The path of a patient's picture.
    /// </summary>
    public class PatientImagePathInfoDto
    {
        public virtual string Path { get; set; }
    }
}
