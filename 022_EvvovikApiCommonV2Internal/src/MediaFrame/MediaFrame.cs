using Evvovik.Api.Common.V2.MediaFrame;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    /// <summary>
    /// Base of the API-facing frames; the derived classes carry what their kind adds.
    /// </summary>
    internal abstract class MediaFrame : IMediaFrame
    {
    }
}
