/*
 * Pairs an extension media summary with the media summary it is anchored to; both are set once at
 * construction and are read-only.
 */
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
    internal class ExtensionContainer : IExtensionContainer
    {
        public ExtensionContainer(IExtensionMediaSummary mediaSummary, IMediaSummary anchor)
        {
            MediaSummary = mediaSummary;
            Anchor = anchor;
        }

        public IExtensionMediaSummary MediaSummary { get; }
        public IMediaSummary Anchor { get; }
    }
}
