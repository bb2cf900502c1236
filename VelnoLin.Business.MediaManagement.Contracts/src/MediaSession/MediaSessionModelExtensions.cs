namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Helpers on <see cref="IMediaSessionModel"/>.
    /// </summary>
    public static class MediaSessionModelExtensions
    {
        /// <summary>
        /// Removes the session's current workspace from the session; does nothing when there is none.
        /// </summary>
        public static void RemoveCurrentWorkspace(this IMediaSessionModel mediaSession)
        {
            var currentWorkspace = mediaSession?.CurrentMediaWorkspace;
            if (currentWorkspace == null)
            {
                return;
            }

            mediaSession.Remove(currentWorkspace);
        }
    }
}
