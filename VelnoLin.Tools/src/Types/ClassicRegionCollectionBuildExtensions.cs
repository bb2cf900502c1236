using System.Collections.Generic;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Extension form of <see cref="ClassicRegionCollection.SafeBuild(IEnumerable{string})"/>.
    /// </summary>
    public static class ClassicRegionCollectionBuildExtensions
    {
        /// <summary>A collection of the given region names; null gives an empty collection.</summary>
        public static ClassicRegionCollection SafeBuild(this IEnumerable<string> regions) => ClassicRegionCollection.SafeBuild(regions);
    }
}
