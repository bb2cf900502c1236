/*
 * Wraps a single typed setting that is stored in the required "value" attribute of its
 * configuration element.
 */
using System.Configuration;

namespace VelnoLin.Services.Notifications.Configuration
{
	public class ValueConfigurationElement<T> : ConfigurationElement
	{
		[ConfigurationProperty("value", IsRequired = true)]
		public T Value
		{
			get => (T)this["value"];
			set => this["value"] = value;
		}
	}
}
