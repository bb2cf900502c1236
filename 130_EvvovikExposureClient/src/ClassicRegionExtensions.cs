using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.AnatomicRegion;

namespace Evvovik.Exposure.Client
{
    /// <summary>
    /// Reads the stored anatomic regions of an order.
    /// </summary>
    internal static class ClassicRegionExtensions
    {
        /// <summary>
        /// The FDI number of the first tooth among the regions (e.g. "16"), the tooth an order's
        /// indication names first; empty when the regions hold no tooth.
        /// </summary>
        public static string GetRepresentativeTooth(this IEnumerable<string> classicRegions)
        {
            var tooth = classicRegions.ToAnatomicRegions(true)
                .FirstOrDefault(region => region.LogicalName.ToString().StartsWith("Tooth", StringComparison.Ordinal));
            return tooth?.LocalizedToothNumber ?? string.Empty;
        }
    }
}
