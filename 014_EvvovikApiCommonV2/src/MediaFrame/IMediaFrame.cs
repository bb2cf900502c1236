namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Represents a media frame; the derived interfaces tell which kind it is.
    /// </summary>
    public interface IMediaFrame
    {
    }
}
