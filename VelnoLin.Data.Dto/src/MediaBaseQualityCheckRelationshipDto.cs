using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// Links a medium with a quality check it belongs to.
    /// </summary>
    public class MediaBaseQualityCheckRelationshipDto : DtoBase
    {
        public virtual int QualityCheckId { get; set; }

        public virtual int MediaBaseId { get; set; }

        /// <summary>
        /// The link is identified by the pair of ids (it is stored with a composite key), so two
        /// links to the same pair are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is MediaBaseQualityCheckRelationshipDto other && other.QualityCheckId == QualityCheckId && other.MediaBaseId == MediaBaseId;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (QualityCheckId * 397) ^ MediaBaseId;
            }
        }
    }
}
