namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// OriginalRasterImage is null for computed imports, so check for null before using it.
    /// </summary>
    public interface IComputedRasterImageContainer : IRasterImageContainer
    {
        /// <summary>
        /// Gets the original raster image.
        /// Might be null if no ancestors exists. This will be true for computed import.
        /// </summary>
        IOriginalRasterImageContainer OriginalRasterImage { get; }
    }
}
