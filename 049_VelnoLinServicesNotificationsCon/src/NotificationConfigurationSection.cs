/*
 * Reads notification settings from an application configuration file as one section, where each
 * setting is a child element carrying its value in a "value" attribute. Each property fetches its
 * element through the base indexer and casts it to the wrapper of the setting's type.
 */
using System.Configuration;

namespace VelnoLin.Services.Notifications.Configuration
{
	public class NotificationConfigurationSection : ConfigurationSection
	{
		/// <summary>
		/// Name under which this section is declared in configuration and looked up.
		/// </summary>
		public static readonly string SectionName = "notificationConfiguration";

		/// <summary>
		/// The name in the attribute and the indexer key must match so that the indexer returns
		/// this property's element.
		/// </summary>
		[ConfigurationProperty("ServerName")]
		public ValueConfigurationElement<string> ServerName => (ValueConfigurationElement<string>)this["ServerName"];

		[ConfigurationProperty("VirtualHost")]
		public ValueConfigurationElement<string> VirtualHost => (ValueConfigurationElement<string>)this["VirtualHost"];

		[ConfigurationProperty("ServerAddressId")]
		public ValueConfigurationElement<string> ServerAddressId => (ValueConfigurationElement<string>)this["ServerAddressId"];

		[ConfigurationProperty("ClientId")]
		public ValueConfigurationElement<string> ClientId => (ValueConfigurationElement<string>)this["ClientId"];

		[ConfigurationProperty("QueueExpires")]
		public ValueConfigurationElement<int?> QueueExpires => (ValueConfigurationElement<int?>)this["QueueExpires"];

		[ConfigurationProperty("Port")]
		public ValueConfigurationElement<ushort?> Port => (ValueConfigurationElement<ushort?>)this["Port"];

		[ConfigurationProperty("DeleteExchangesOnDispose")]
		public ValueConfigurationElement<bool?> DeleteExchangesOnDispose => (ValueConfigurationElement<bool?>)this["DeleteExchangesOnDispose"];

		[ConfigurationProperty("HeartbeatTimeout")]
		public ValueConfigurationElement<ushort?> HeartbeatTimeout => (ValueConfigurationElement<ushort?>)this["HeartbeatTimeout"];
	}
}
