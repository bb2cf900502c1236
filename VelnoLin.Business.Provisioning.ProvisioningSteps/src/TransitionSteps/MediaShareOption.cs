using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// Where a media share lies as seen from this machine.
    /// </summary>
    public enum MediaShareOption
    {
        NotSpecified,
        Local,
        Remote
    }

    public static class MediaShareOptionConverter
    {
        /// <summary>
        /// A missing or invalid UNC path gives NotSpecified; a path whose host is this machine gives
        /// Local; any other host gives Remote.
        /// </summary>
        public static MediaShareOption ToMediaShareOption(UncName uncPath)
        {
            if (uncPath == null || !uncPath.IsValid)
            {
                return MediaShareOption.NotSpecified;
            }

            return uncPath.IsOnLocalHost ? MediaShareOption.Local : MediaShareOption.Remote;
        }
    }
}
