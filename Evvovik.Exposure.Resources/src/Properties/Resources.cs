using System.Globalization;
using System.Resources;

namespace Evvovik.Exposure.Resources.Properties
{
    /// <summary>
    /// The exposure texts, read from Resources.resx for the current UI culture. The indication snippets are
    /// the pairs "ButtonText_{modality}_{n}" (button) and "Diag_{modality}_{n}" (indication text).
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Evvovik.Exposure.Resources.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }
    }
}
