using ConfigMigration.Contracts;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using ConfigMigration;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace ConfigMigration
{
	/// <summary>
	/// The classic solution has the possibility to exclude a plugin from the installation and migration process.
	/// The lists can be configured in the ConfigMigration.config (plugin guids) and in the module.def file (program names).
	/// This class loads the blacklist from the config file and offers a method to check if a list entry to a given plugin exists.
	/// </summary>
	public class BlacklistProvider : IBlacklistProvider
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loggerService"><see cref="ILoggerService"/>.</param>
		public BlacklistProvider(ILoggerService loggerService)
		{
			// The logger is bound to the runtime type, so log entries from a subclass carry that
			// subclass's name.
			Logger = loggerService.GetLogger(GetType());
		}

		/// <summary>
		/// Blacklist of plugin guids which shall be excluded from copying and installation into the solution.
		/// </summary>
		public IEnumerable<Guid> Guids { get; private set; }

		/// <summary>
		/// Blacklist of programs which were coded for the classic solution to update its configuration.
		/// </summary>
		/// <remarks>
		/// These files are a historical relict but are still included in the Evvovik software at time of writing.
		/// We do not want to touch their configuration.
		/// Additionally these programs are program files and must be copied in any case.
		/// As they are installed into the classic folder they should not BE copied by the new solution.
		/// Hence, if a plugin wants to install a program named in this list it is excluded from the installation.
		/// </remarks>
		public IEnumerable<string> Programs { get; private set; }


		/// <summary>
		/// Log service.
		/// </summary>
		protected ILogger Logger { get; private set; }
		
		/// <summary>
		/// Loads the blacklist from the plugin configuration.
		/// </summary>
		public void LoadLists()
		{
			// Guids and Programs stay null until this runs; afterwards each is non-null, even when
			// loading fails.
			Guids = LoadGuidBlacklist();
			Programs = LoadProgramBlacklist();
		}

		/// <summary>
		/// Loads the plugin guids blacklist from ConfigMigration.config.
		/// </summary>
		/// <returns>Sequence of plugin guids which shall be excluded from copying / installation.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		protected IEnumerable<Guid> LoadGuidBlacklist()
		{
			List<Guid> result = new List<Guid>();

			// Any failure while reading the section is logged and not rethrown, so a broken config
			// yields a partial or empty list rather than stopping the migration.
			try
			{
				var section = ConfigurationManager.GetSection("guidBlacklist");
				var collection = (System.Collections.Specialized.NameValueCollection) section;
				// A missing section, or one not backed by a NameValueCollection, leaves the list
				// empty; a section of another type makes the cast throw, which the catch logs.
				if (collection != null)
				{
					// Only the values are used; keys serve just to enumerate entries, so two keys
					// holding the same GUID add it twice.
					foreach (string key in collection.AllKeys)
					{
						String sGuid = collection[key];
						// A value that is not a valid GUID throws FormatException, which ends the
						// loop: entries read before it are kept, later ones are dropped.
						result.Add(new Guid(sGuid));
						Logger.Info($"[LoadGuidBlacklist] Added guid '{sGuid}' to blacklist.");
					}
				}
			}
			catch (Exception exception)
			{
				Logger.Error("[LoadGuidBlacklist] An exception was caught while loading the plugin guid blacklist!", exception);
			}
			return result;
		}

		/// <summary>
		/// Loads program names from ConfigMigration.config.
		/// </summary>
		/// <returns>Sequence of program names which are configured to be excluded from installation and from which the new solution takes no configuration over.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		protected IEnumerable<string> LoadProgramBlacklist()
		{
			List<String> result = new List<string>();
			try
			{
				var section = ConfigurationManager.GetSection("programBlacklist");
				var collection = (System.Collections.Specialized.NameValueCollection) section;
				if (collection != null)
				{
					foreach (string key in collection.AllKeys)
					{
						// Names are taken as they stand, with no trimming, validation or duplicate
						// check, so no entry can fail here the way a bad GUID does.
						String sProgramName = collection[key];
						result.Add(sProgramName);
						Logger.Info($"[LoadProgramBlacklist] Added program '{sProgramName}' to blacklist.");
					}
				}
			}
			catch (Exception exception)
			{
				Logger.Error("[LoadProgramBlacklist] An exception was caught while loading the program blacklist!", exception);
			}
			return result;
		}
	}
}
