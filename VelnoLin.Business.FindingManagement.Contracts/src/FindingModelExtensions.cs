using System;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.FindingManagement.Contracts
{
    public static class FindingModelExtensions
    {
        /// <summary>
        /// True if the stored record holds what the finding holds: the same finding (a record
        /// without a Guid matches any), the same description and the same regions (compared in the
        /// stored comma-separated form). A null record or finding matches nothing.
        /// </summary>
        public static bool ContainsSameDataAs(this IFindingModel finding, FindingDto findingDto)
        {
            if (finding == null || findingDto == null)
            {
                return false;
            }

            if (findingDto.Guid != Guid.Empty && findingDto.Guid != finding.Guid)
            {
                return false;
            }

            return string.Equals(finding.Description ?? string.Empty, findingDto.Description ?? string.Empty, StringComparison.Ordinal)
                && string.Equals(finding.ClassicRegions.ToFdiCsv(), ClassicRegionCollection.SafeDeserialize(findingDto.AnatomicRegions).ToFdiCsv(), StringComparison.Ordinal);
        }
    }
}
