using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.OrderManagement.Contracts
{
    /// <summary>Helpers on <see cref="IOrderModel"/>.</summary>
    public static class OrderModelExtensions
    {
        /// <summary>
        /// The reason of the order as the classic image data write it: the reason text followed by the
        /// order's regions, comma separated (e.g. "Caries 36,37"). Tooth numbers are stored in FDI;
        /// unless <paramref name="isDentalChartFdi"/> they are written in the Universal (ADA) notation.
        /// Blank regions are left out; no reason and no regions give an empty string.
        /// </summary>
        public static string BuildXgReasonString(this IOrderModel orderModel, bool isDentalChartFdi)
        {
            var reason = orderModel?.Reason?.Trim() ?? string.Empty;
            var regions = (orderModel?.ClassicRegions ?? Enumerable.Empty<string>())
                .Where(region => !string.IsNullOrWhiteSpace(region))
                .Select(region => isDentalChartFdi ? region.Trim() : FdiToUniversal(region.Trim()))
                .ToList();

            if (regions.Count == 0)
                return reason;

            var regionText = string.Join(",", regions);
            return reason.Length == 0 ? regionText : reason + " " + regionText;
        }

        /// <summary>
        /// An FDI tooth number in the Universal notation: permanent teeth 1-32 (11 -> 8, 21 -> 9,
        /// 38 -> 17, 48 -> 32), deciduous teeth A-T (55 -> A, 65 -> J, 75 -> K, 85 -> T). Anything
        /// that is no FDI tooth number comes back unchanged.
        /// </summary>
        internal static string FdiToUniversal(string fdi)
        {
            if (fdi == null || fdi.Length != 2 || !char.IsDigit(fdi[0]) || !char.IsDigit(fdi[1]))
                return fdi;

            int quadrant = fdi[0] - '0';
            int tooth = fdi[1] - '0';
            if (quadrant >= 1 && quadrant <= 4 && tooth >= 1 && tooth <= 8)
            {
                switch (quadrant)
                {
                    case 1: return (9 - tooth).ToString();
                    case 2: return (8 + tooth).ToString();
                    case 3: return (25 - tooth).ToString();
                    default: return (24 + tooth).ToString();
                }
            }

            if (quadrant >= 5 && quadrant <= 8 && tooth >= 1 && tooth <= 5)
            {
                switch (quadrant)
                {
                    case 5: return ((char)('A' + 5 - tooth)).ToString();
                    case 6: return ((char)('F' + tooth - 1)).ToString();
                    case 7: return ((char)('K' + 5 - tooth)).ToString();
                    default: return ((char)('P' + tooth - 1)).ToString();
                }
            }

            return fdi;
        }
    }
}
