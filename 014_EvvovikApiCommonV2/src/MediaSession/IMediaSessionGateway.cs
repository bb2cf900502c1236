namespace Evvovik.Api.Common.V2.MediaSession
{
    /// <summary>
    /// Provides methods for <see cref="MediaSessionSnapshot"/>s.
    /// </summary>
    public interface IMediaSessionGateway
    {
        /// <summary>
        /// Get the <see cref="MediaSessionSnapshot"/> of the currently active <see cref="IWorkspaceController"/>.
        /// </summary>
        /// <returns>A snapshot of the media session state.</returns>
        MediaSessionSnapshot TryGetSessionSnapshot();
    }
}
