/*
 * Loads the "clientMaintenanceSettings" configuration section once into a static Settings
 * instance. It exposes two integer settings. Each getter returns a hardcoded default when reading
 * or casting its stored value throws.
 */
using System.Configuration;

namespace Sidexis3G.Maintenance.Configuration
{
    public class ClientMaintenanceSettingsSection : ConfigurationSection
    {
        /// <summary>
        /// If no section of that name is registered, GetSection returns null and the cast keeps
        /// that null.
        /// </summary>
        public static readonly ClientMaintenanceSettingsSection Settings =
            (ClientMaintenanceSettingsSection)ConfigurationManager.GetSection("clientMaintenanceSettings");

        [ConfigurationProperty("maxRetryPeriodServerVersionCheckInSeconds", DefaultValue = 90)]
        public int MaxRetryPeriodServerVersionCheckInSeconds
        {
            get
            {
                try
                {
                    return (int) this["maxRetryPeriodServerVersionCheckInSeconds"];
                }
                catch
                {
                    // This fallback repeats the attribute's DefaultValue of 90; change both
                    // together.
                    return 90;
                }
            }
        }

        [ConfigurationProperty("autoUpdateCountDownTimeInSeconds", DefaultValue = 10)]
        public int AutoUpdateCountDownTimeInSeconds
        {
            get
            {
                try
                {
                    return (int) this["autoUpdateCountDownTimeInSeconds"];
                }
                catch
                {
                    // Matches DefaultValue 10 above; keep the two values in sync.
                    return 10;
                }
            }
        }
    }
}
