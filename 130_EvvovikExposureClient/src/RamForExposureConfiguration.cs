/*
 * Reads two settings once, in the static constructor, from the RamForExposureConfiguration
 * section: the required RAM in megabytes and whether to check it, passing 100 and true as
 * defaults.
 */
using Evvovik.Exposure.Client;

namespace Evvovik.Exposure.Client
{
	using System.Collections.Specialized;
	using System.Configuration;
	using VelnoLin.Tools.Extensions;

	public abstract class RamForExposureConfiguration
	{
		public static int RequiredRamInMB { get; private set; }

		public static bool CheckRequiredRam { get; private set; }

		static RamForExposureConfiguration()
		{
			var ramForExposureConfiguration = ConfigurationManager.GetSection( "RamForExposureConfiguration" ) as NameValueCollection;
			RequiredRamInMB = ramForExposureConfiguration.GetConfigurationValue( "RequiredRamInMB", 100 );
			CheckRequiredRam = ramForExposureConfiguration.GetConfigurationValue( "CheckRequiredRam", true );
		}
	}
}
