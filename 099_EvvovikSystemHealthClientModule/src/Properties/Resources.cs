using System.Globalization;
using System.Resources;

namespace Evvovik.SystemHealth.ClientModule.Properties
{
    /// <summary>
    /// The system health texts, read from Resources.resx for the current UI culture.
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Evvovik.SystemHealth.ClientModule.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string Drive_Full => ResourceManager.GetString("Drive_Full", Culture);

        public static string Drive_NearlyFull => ResourceManager.GetString("Drive_NearlyFull", Culture);

        public static string NoWarranty_Disclaimer => ResourceManager.GetString("NoWarranty_Disclaimer", Culture);

        public static string RamUtilizationDangerous => ResourceManager.GetString("RamUtilizationDangerous", Culture);

        public static string RamUtilizationHigh => ResourceManager.GetString("RamUtilizationHigh", Culture);

        public static string ServerDrive_Full => ResourceManager.GetString("ServerDrive_Full", Culture);

        public static string ServerDrive_NearlyFull => ResourceManager.GetString("ServerDrive_NearlyFull", Culture);
    }
}
