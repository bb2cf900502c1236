using System.Globalization;

namespace VelnoLin.Business.Model.Contracts.MediaBaseDescriptor
{
    /// <summary>
    /// The names of a media descriptor in one culture.
    /// </summary>
    public class MediaDescriptorLocalization
    {
        public MediaDescriptorLocalization(CultureInfo culture, string shortName, string verboseName)
        {
            Culture = culture;
            ShortName = shortName;
            VerboseName = verboseName;
        }

        public CultureInfo Culture { get; }

        public string ShortName { get; }

        public string VerboseName { get; }
    }
}
