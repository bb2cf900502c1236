using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.AnatomicRegion
{
    /// <summary>
    /// Turns the stored anatomic region names of media, orders and findings into regions with
    /// their tooth numbers in the dental chart notation in use: FDI (two digits, quadrant then
    /// tooth) or ADA (the universal numbering: permanent teeth 1 to 32, deciduous teeth A to T,
    /// counted from the upper right third molar round to the lower right one).
    /// </summary>
    public static class AnatomicRegionExtensions
    {
        /// <summary>
        /// The regions of the names, in their order; a name is either the logical name
        /// ("Tooth11", "MaxillaAnterior") or an FDI tooth number ("11"). Names that are neither
        /// are left out, as are repeats.
        /// </summary>
        public static IReadOnlyCollection<IAnatomicRegion> ToAnatomicRegions(this IEnumerable<string> regions, bool isDentalChartFdi)
        {
            var result = new List<IAnatomicRegion>();
            if (regions == null)
            {
                return result;
            }

            foreach (string region in regions)
            {
                if (TryParse(region, out AnatomicRegionName logicalName) && result.All(r => r.LogicalName != logicalName))
                {
                    result.Add(new AnatomicRegion(logicalName, GetLocalizedToothNumber(logicalName, isDentalChartFdi)));
                }
            }

            return result;
        }

        /// <summary>
        /// The tooth numbers (or region names) of the regions, in the notation in use, separated
        /// by ", "; e.g. "11, 21" in FDI or "8, 9" in ADA.
        /// </summary>
        public static string ToLocalizedCsv(this IEnumerable<string> regions, bool isDentalChartFdi)
        {
            return string.Join(", ", regions.ToAnatomicRegions(isDentalChartFdi).Select(region => region.LocalizedToothNumber));
        }

        /// <summary>
        /// The tooth number of a tooth in the notation in use; the logical name for the jaw and
        /// bitewing regions, which have no tooth number.
        /// </summary>
        public static string GetLocalizedToothNumber(AnatomicRegionName logicalName, bool isDentalChartFdi)
        {
            if (!TryGetFdiNumber(logicalName, out int quadrant, out int tooth))
            {
                return logicalName.ToString();
            }

            if (isDentalChartFdi)
            {
                return (quadrant * 10 + tooth).ToString(CultureInfo.InvariantCulture);
            }

            switch (quadrant)
            {
                case 1: return (9 - tooth).ToString(CultureInfo.InvariantCulture);
                case 2: return (8 + tooth).ToString(CultureInfo.InvariantCulture);
                case 3: return (25 - tooth).ToString(CultureInfo.InvariantCulture);
                case 4: return (24 + tooth).ToString(CultureInfo.InvariantCulture);
                case 5: return ((char)('A' + 5 - tooth)).ToString();
                case 6: return ((char)('A' + 4 + tooth)).ToString();
                case 7: return ((char)('A' + 15 - tooth)).ToString();
                default: return ((char)('A' + 14 + tooth)).ToString();
            }
        }

        private static bool TryParse(string region, out AnatomicRegionName logicalName)
        {
            logicalName = default(AnatomicRegionName);
            if (string.IsNullOrWhiteSpace(region))
            {
                return false;
            }

            string name = region.Trim();
            if (name.All(char.IsDigit))
            {
                name = "Tooth" + name;
            }

            return Enum.TryParse(name, true, out logicalName) && Enum.IsDefined(typeof(AnatomicRegionName), logicalName);
        }

        private static bool TryGetFdiNumber(AnatomicRegionName logicalName, out int quadrant, out int tooth)
        {
            quadrant = 0;
            tooth = 0;
            string name = logicalName.ToString();
            if (!name.StartsWith("Tooth", StringComparison.Ordinal) || name.Length != 7)
            {
                return false;
            }

            quadrant = name[5] - '0';
            tooth = name[6] - '0';
            return true;
        }

        private sealed class AnatomicRegion : IAnatomicRegion
        {
            public AnatomicRegion(AnatomicRegionName logicalName, string localizedToothNumber)
            {
                LogicalName = logicalName;
                LocalizedToothNumber = localizedToothNumber;
            }

            public AnatomicRegionName LogicalName { get; }

            public string LocalizedToothNumber { get; }
        }
    }
}
