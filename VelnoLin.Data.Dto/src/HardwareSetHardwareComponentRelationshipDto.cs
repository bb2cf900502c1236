using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// Links a hardware set with one of its components.
    /// </summary>
    public class HardwareSetHardwareComponentRelationshipDto : DtoBase
    {
        public virtual int HardwareSetId { get; set; }

        public virtual int HardwareComponentId { get; set; }

        /// <summary>
        /// The link is identified by the pair of ids (it is stored with a composite key), so two
        /// links to the same pair are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is HardwareSetHardwareComponentRelationshipDto other && other.HardwareSetId == HardwareSetId && other.HardwareComponentId == HardwareComponentId;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (HardwareSetId * 397) ^ HardwareComponentId;
            }
        }
    }
}
