/*
 * Media frame type that adds nothing beyond its base class and interface.
 */
using Evvovik.Api.Common.V2.MediaFrame;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    internal class UnknownMediaFrame : MediaFrame, IUnknownMediaFrame
    {
    }
}
