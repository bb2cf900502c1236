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
        /// Name the business model reads for the invalid category; same value as <see cref="Undefined"/>.
        /// </summary>
        Invalid = Undefined,

        /// <summary>
        /// Volume visualizations category.
        /// </summary>
        Volume,

        /// <summary>
        /// Raster images visualizations category.
        /// </summary>
        Raster,

        /// <summary>
        /// Name the business model reads for raster images; same value as <see cref="Raster"/>.
        /// </summary>
        Image = Raster,
    }
}
