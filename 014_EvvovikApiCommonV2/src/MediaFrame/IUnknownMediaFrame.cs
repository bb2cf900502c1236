namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Represents a media frame of a kind the API does not describe.
    /// </summary>
    public interface IUnknownMediaFrame : IMediaFrame
    {
    }
}
