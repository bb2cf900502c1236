namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Represents an extension container.
    /// </summary>
    public interface IExtensionContainer : IMediaContainer
    {
        /// <summary>
        /// The <see cref="IExtensionMediaSummary"/> of the container.
        /// </summary>
        IExtensionMediaSummary MediaSummary { get; }

        /// <summary>
        /// The anchor of this extension container.
        /// </summary>
        IMediaSummary Anchor { get; }
    }
}
