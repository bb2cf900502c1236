using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// One group of the patient slider: its key and how many patients it holds.
    /// </summary>
    public class PatientSliderData
    {
        public virtual string GroupKey { get; set; }

        public virtual int GroupCount { get; set; }
    }
}
