using ConfigMigration;

namespace ConfigMigration
{
	/// <summary>
	/// The names of the various files in Evvovik's classic System.
	/// </summary>
	public static class ClassicFilenames
	{
		/// <summary>
		/// A simple ini file containg basics mostly set during install.
		/// </summary>
		public const string SidexisIni = "sidexis.ini";

		/// <summary>
		/// A simple ini file containing more advanced settings.
		/// </summary>
		/// <remarks>
		/// It holds configuration for plugins (like soft links) that are primarly set during installation (using the 'sifiledb.def' file).
		/// Due to its status a system can't start without this file.
		/// </remarks>
		public const string SifiledbIni = "sifiledb.ini";

		/// <summary>
		/// Data file listing all assigned plugins including their license codes.
		/// </summary>
		public const string PluginsXml = "plugins.xml";

		
		/// <summary>
		/// A simple ini file for holding the setup type settings.
		/// </summary>
		public const string PluginsIni = "plugins.ini";

		/// <summary>
		/// User and group manager file for classic users / groups.
		/// </summary>
		public const string NgPiManIni = "ngpiman.ini";

		/// <summary>
		/// A directory holding localized strings for plugins and simple translations for plugins and Sidexis itself.
		/// </summary>
		public const string LangDb = "!langdb";

		/// <summary>
		/// Module manager bootup file.
		/// </summary>
		public const string NgMgmXml = "ngmgm.xml";

		/// <summary>
		/// Installation setup file.
		/// </summary>
		public const string SetupIni = "setup.ini";

		/// <summary>
		/// Contains site configuration in format pre site management.
		/// </summary>
		public const string SitesXml = "sites.xml";
	}
}
