using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.FindingManagement.Contracts
{
    /// <summary>Writes the classic regions (FDI tooth numbers, region codes) of findings.</summary>
    public static class ClassicRegionExtensions
    {
        /// <summary>
        /// The regions as comma-separated values ("11,12,36"): blank entries are dropped, entries are
        /// trimmed, duplicates removed (first occurrence kept); an empty or null list gives "".
        /// </summary>
        public static string ToFdiCsv(this IEnumerable<string> regions)
        {
            if (regions == null)
                return string.Empty;
            return string.Join(",", regions.Where(r => !string.IsNullOrWhiteSpace(r)).Select(r => r.Trim()).Distinct());
        }

        /// <summary>
        /// Sets the classic regions of the finding from comma-separated values ("11,12,36"), the form
        /// <see cref="ToFdiCsv"/> writes: blank entries are dropped, entries trimmed, duplicates removed;
        /// null or "" leaves the finding without regions.
        /// </summary>
        public static void SetAnatomicRegion(this IFindingModel findingModel, string regionsCsv)
        {
            findingModel.ClassicRegions = (regionsCsv ?? string.Empty)
                .Split(',')
                .Where(r => !string.IsNullOrWhiteSpace(r))
                .Select(r => r.Trim())
                .Distinct()
                .ToList();
        }
    }
}
