using System.Globalization;
using System.Resources;

namespace Evvovik.Exposure.Resources.Properties
{
    /// <summary>
    /// Key gestures of the exposure commands, read from Shortcuts.resx (empty: no gesture assigned).
    /// </summary>
    public class Shortcuts
    {
        /// <summary>
        /// Built on first use and kept for the rest of the process.
        /// </summary>
        private static ResourceManager _resourceManager;

        internal Shortcuts()
        {
        }

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Evvovik.Exposure.Resources.Properties.Shortcuts", typeof(Shortcuts).Assembly));

        /// <summary>
        /// Null means lookups use the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string TakeIOExposure => ResourceManager.GetString("TakeIOExposure", Culture);

        public static string TakeCephExposure => ResourceManager.GetString("TakeCephExposure", Culture);

        public static string TakePanExposure => ResourceManager.GetString("TakePanExposure", Culture);

        public static string Take3DExposure => ResourceManager.GetString("Take3DExposure", Culture);
    }
}
