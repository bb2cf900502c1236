namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// This class gives access to the actual media data.
    /// </summary>
    /// <remarks>This class does not provide thread-safety!</remarks>
    public interface IRasterImageMediaSummary : IMediaSummary
    {
        /// <summary>
        /// Each call loads the image data, and this summary is not thread-safe.
        /// </summary>
        RasterImage Load();
    }
}
