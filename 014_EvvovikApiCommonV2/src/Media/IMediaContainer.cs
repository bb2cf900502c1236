namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Represents a media container; the derived interfaces tell which kind it is.
    /// </summary>
    public interface IMediaContainer
    {
    }
}
