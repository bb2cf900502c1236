namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Represents a raster image container.
    /// </summary>
    public interface IRasterImageContainer : IMediaContainer
    {
        /// <summary>
        /// Gets the raster image summary.
        /// </summary>
        IRasterImageMediaSummary RasterImage { get; }

        /// <summary>
        /// Gets the parent <see cref="IScanMediaSummary"/> or null, if no parent is a scan.
        /// </summary>
        IScanMediaSummary TryGetScan();
    }
}
