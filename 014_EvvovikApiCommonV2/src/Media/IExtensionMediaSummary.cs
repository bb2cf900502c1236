namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// The summary of an extension media object.
    /// </summary>
    public interface IExtensionMediaSummary : IMediaSummary
    {
    }
}
