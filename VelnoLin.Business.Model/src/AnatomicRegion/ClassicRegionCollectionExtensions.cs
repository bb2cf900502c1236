using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.Model.AnatomicRegion
{
    /// <summary>
    /// Turns anatomic regions back into the stored form of media, orders and findings.
    /// </summary>
    public static class ClassicRegionCollectionExtensions
    {
        /// <summary>
        /// The logical names of the regions ("Tooth11", "MaxillaAnterior"), in their order and without
        /// repeats; empty for null. <see cref="AnatomicRegionExtensions.ToAnatomicRegions"/> reads them back.
        /// </summary>
        public static ClassicRegionCollection ToClassicRegionCollection(this IEnumerable<IAnatomicRegion> regions)
        {
            var collection = new ClassicRegionCollection();
            if (regions != null)
            {
                collection.AddRange(regions.Where(region => region != null).Select(region => region.LogicalName.ToString()));
            }

            return collection;
        }
    }
}
