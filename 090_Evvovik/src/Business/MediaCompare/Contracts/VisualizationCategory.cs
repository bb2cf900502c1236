using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Evvovik.Sidexis.Common.Resources;

namespace Evvovik.Business.MediaCompare.Contracts
{
    /// <summary>
    /// Visualization category.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum VisualizationCategory
    {
        /// <summary>
        /// Invalid or undefined category.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Volume visualizations category.
        /// </summary>
        Volume,

        /// <summary>
        /// Raster images visualizations category.
        /// </summary>
        Raster,
    }
}
