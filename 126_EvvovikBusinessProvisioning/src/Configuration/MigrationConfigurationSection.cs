/*
 * Reads values from the S4MigrationSettings configuration section, read as a name/value
 * collection; both readers return null when the section or the key is missing.
 */
using System.Collections.Specialized;
using System.Configuration;


namespace Evvovik.Business.Provisioning.Configuration
{
	static class MigrationConfigurationSection
	{
		public static int? GetIntValue(string key)
		{
			var settings = GetSettings();
			if (settings == null)
			{
				return null;
			}

			var stringValue = settings[key];
			if (string.IsNullOrEmpty(stringValue))
			{
				return null;
			}

			// For example "30" yields 30, while "abc" or a number beyond the int range fails
			// TryParse and also yields null rather than throwing.
			if (int.TryParse(stringValue, out var intValue))
			{
				return intValue;
			}

			return null;
		}

		public static string GetStringValue(string key)
		{
			var settings = GetSettings();
			return settings?[key];
		}

		private static NameValueCollection GetSettings()
		{
			return (NameValueCollection)ConfigurationManager.GetSection("S4MigrationSettings");
		}
	}
}
