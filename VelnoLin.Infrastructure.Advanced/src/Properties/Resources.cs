using System.Globalization;
using System.Resources;

namespace VelnoLin.Infrastructure.Advanced.Properties
{
    /// <summary>
    /// The texts of the infrastructure, read from Resources.resx for the current UI culture.
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("VelnoLin.Infrastructure.Advanced.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string Password_ValidationFailedText => ResourceManager.GetString("Password_ValidationFailedText", Culture);
    }
}
