/*
 * Stores and loads user-scope settings in two per-user configuration files, one local and one
 * roaming. Their file name is read from a section of the assembly's own .config file, and their
 * folder is that of the standard user config file. The two Configuration objects are opened lazily
 * through GetUserConfiguration and cached, and they supply only file paths and whether each file
 * exists. All reading and writing goes through one shared ConfigurationUserSettingsManager, which
 * each operation first points at a file and settings group with Load and, when writing, ends with
 * Save. Reads start from defaults and layer the local file, then the roaming file; writes split
 * dirty values between the two files by their roaming flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;

namespace Evvovik.Quatato.Utilities.Settings
{
	public class ModulConfigurationSettingsProvider : SettingsProvider, IApplicationSettingsProvider
	{
		protected static string EVVOVIK_SETTINGS_FILE_NAME = "EvvovikSettingsFileName";

		/// <summary>
		/// One manager serves every operation; each method calls Load before using it, so its
		/// contents belong to the file and group passed to the last Load.
		/// </summary>
		private ConfigurationUserSettingsManager settingsManager;

		/// <summary>
		/// Cached on first use by UserLocalConfig; the public Upgrade replaces it with a freshly
		/// opened one.
		/// </summary>
		private Configuration userLocalConfig;

		private Configuration userRoamingConfig;

		public override string Name
		{
			get
			{
				return "EvvovikConfigurationSettingsProvider";
			}
		}

		private ConfigurationUserSettingsManager SettingsManager
		{
			get
			{
				if (settingsManager != null)
				{
					return settingsManager;
				}
				settingsManager = new ConfigurationUserSettingsManager();
				return settingsManager;
			}
		}

		private Configuration UserLocalConfig
		{
			get
			{
				if (userLocalConfig != null)
				{
					return userLocalConfig;
				}
				// Opened at the PerUserRoamingAndLocal level, so FilePath and HasFile refer to the
				// local user file named in the mapped file map.
				userLocalConfig = GetUserConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
				return userLocalConfig;
			}
		}

		private bool UserLocalConfigFileExists
		{
			get
			{
				return UserLocalConfig.HasFile;
			}
		}

		private string UserLocalConfigFilePath
		{
			get
			{
				return UserLocalConfig.FilePath;
			}
		}

		private Configuration UserRoamingConfig
		{
			get
			{
				if (userRoamingConfig != null)
				{
					return userRoamingConfig;
				}
				// The PerUserRoaming level gives the roaming user file of the same map.
				userRoamingConfig = GetUserConfiguration(ConfigurationUserLevel.PerUserRoaming);
				return userRoamingConfig;
			}
		}

		private bool UserRoamingConfigFileExists
		{
			get
			{
				return UserRoamingConfig.HasFile;
			}
		}

		private string UserRoamingConfigFilePath
		{
			get
			{
				return UserRoamingConfig.FilePath;
			}
		}

		public override string ApplicationName
		{
			get
			{
				// The name of the first module of this provider's assembly; the setter ignores
				// assignments, so this value cannot be changed.
				return GetType().Assembly.GetModules()[0].Name.ToString();
			}
			set
			{
			}
		}

		public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
		{
			// The group name picks which group of settings is read in each file.
			string settingsGroupName = context["GroupName"].ToString();
			SettingsPropertyValueCollection settingsPropertyValueCollection = new SettingsPropertyValueCollection();
			// Every property starts at its default, so a property absent from both files keeps it.
			foreach (SettingsProperty property in properties)
			{
				SettingsPropertyValue propertyValue = new SettingsPropertyValue(property);
				propertyValue.SerializedValue = property.DefaultValue;
				propertyValue.IsDirty = false;
				settingsPropertyValueCollection.Add(propertyValue);
			}
			// The roaming file is read after the local one, so for a user-scope setting found in
			// both, the roaming value wins. Example: default "1", local "2", roaming "3" gives
			// "3"; with no roaming value it stays "2".
			if (UserLocalConfigFileExists)
			{
				GetUserSettings(UserLocalConfigFilePath, settingsGroupName, ref settingsPropertyValueCollection);
			}
			if (UserRoamingConfigFileExists)
			{
				GetUserSettings(UserRoamingConfigFilePath, settingsGroupName, ref settingsPropertyValueCollection);
			}
			return settingsPropertyValueCollection;
		}

		public override void Initialize(string name, NameValueCollection values)
		{
			// The name argument is discarded; the base class is initialized with ApplicationName
			// instead.
			base.Initialize(ApplicationName, values);
		}

		public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
		{
			string settingsGroupName = context["GroupName"].ToString();
			// Local first, then roaming; each pass clears IsDirty only on the values it writes, so
			// values meant for the other file are still dirty for the second pass.
			SetUserPropertyValues(settingsGroupName, values, isRoaming: false);
			SetUserPropertyValues(settingsGroupName, values, isRoaming: true);
		}

		private void SetUserPropertyValues(string settingsGroupName, SettingsPropertyValueCollection values, bool isRoaming)
		{
			string configFilePath = (isRoaming ? UserRoamingConfigFilePath : UserLocalConfigFilePath);
			// The file is loaded even when no dirty value belongs to it.
			SettingsManager.Load(configFilePath, settingsGroupName);
			foreach (SettingsPropertyValue propertyValue in values)
			{
				if (!propertyValue.IsDirty)
				{
					continue;
				}
				if (SettingsPropertyUtil.IsRoamingSettings(propertyValue.Property) == isRoaming)
				{
					// A value equal to the default is stored as null and not as a copy of the
					// default. A null SerializedValue is also stored as null.
					if (propertyValue.SerializedValue != null && !propertyValue.SerializedValue.Equals(propertyValue.Property.DefaultValue))
					{
						SettingsManager.SetSettingValue(propertyValue.Name, propertyValue.SerializedValue.ToString());
					}
					else
					{
						SettingsManager.SetSettingValue(propertyValue.Name, null);
					}
					propertyValue.IsDirty = false;
				}
			}
			// Save runs once per pass, even when no dirty value matched.
			SettingsManager.Save();
		}

		private void ResetUserSettings(string configFilePath, string settingsGroupName, string specialSettingsName)
		{
			SettingsManager.Load(configFilePath, settingsGroupName);
			// Reset trims the key, so an empty or blank SettingsKey clears every setting in the
			// group, while any other key clears only that one setting.
			if (string.Empty.Equals(specialSettingsName))
			{
				foreach (string settingName in SettingsManager.GetAllSettingNames())
				{
					SettingsManager.SetSettingValue(settingName, null);
				}
			}
			else
			{
				SettingsManager.SetSettingValue(specialSettingsName, null);
			}
			SettingsManager.Save();
		}

		private void Upgrade(string filePath, SettingsContext context, SettingsPropertyCollection properties)
		{
			string currentDirectory = Path.GetDirectoryName(filePath);
			// Picks the sibling folder with the highest version below the current one. If there
			// is none, the check below stops the upgrade.
			DirectoryInfo previousDirectory = SettingsPropertyUtil.GetPreviousVersionDirectory(currentDirectory);
			if (previousDirectory == null)
			{
				return;
			}
			// Values are read from the file in the chosen folder that has the same name as the
			// current settings file.
			SettingsManager.Load(Path.Combine(previousDirectory.FullName, Path.GetFileName(filePath)), context["GroupName"].ToString());
			// Previous values are copied out before the next Load points the shared manager at the
			// current file.
			Dictionary<string, string> previousValues = new Dictionary<string, string>();
			foreach (string settingName in SettingsManager.GetAllSettingNames())
			{
				previousValues.Add(settingName, (string)SettingsManager.GetSettingValue(settingName));
			}
			SettingsManager.Load(filePath, context["GroupName"].ToString());
			foreach (string key in previousValues.Keys)
			{
				// Only names that match a property of the settings class are carried over.
				// Example: old file has A and B, properties are A and C, so only A is copied.
				IEnumerable<string> matchingNames = from prop in properties.Cast<SettingsProperty>()
						where prop.Name == key
						select prop.Name;
				if (matchingNames.Count() != 0)
				{
					// The first match is always the key itself, since matching is by equal name.
					SettingsManager.SetSettingValue(matchingNames.First(), previousValues[key]);
				}
			}
			SettingsManager.Save();
		}

		public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty property)
		{
			// Callers always get NotSupportedException; no previous-version values are offered.
			throw new NotSupportedException();
		}

		public void Reset(SettingsContext context)
		{
			string settingsGroupName = context["GroupName"].ToString();
			string specialSettingsName = context["SettingsKey"].ToString().Trim();
			if (UserLocalConfigFileExists)
			{
				ResetUserSettings(UserLocalConfigFilePath, settingsGroupName, specialSettingsName);
			}
			if (UserRoamingConfigFileExists)
			{
				ResetUserSettings(UserRoamingConfigFilePath, settingsGroupName, specialSettingsName);
			}
		}

		public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
		{
			// After each file is upgraded, its cached Configuration is reopened so later HasFile
			// and FilePath reads reflect the file as it is after the upgrade.
			Upgrade(UserLocalConfigFilePath, context, properties);
			userLocalConfig = GetUserConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
			Upgrade(UserRoamingConfigFilePath, context, properties);
			userRoamingConfig = GetUserConfiguration(ConfigurationUserLevel.PerUserRoaming);
		}

		/// <summary>
		/// Virtual, so a subclass can point at another module config file.
		/// </summary>
		protected virtual string ModulConfigFilePath => GetType().Assembly.CodeBase.Substring(8) + ".config";

		/// <summary>
		/// Names the section in the module config whose FileName gives the user settings file name.
		/// </summary>
		protected virtual string ModulSettingsConfigurationSectionName => "EvvovikSettingsFileName";

		protected string GetConfigDir(string configFilePath)
		{
			return configFilePath.Substring(0, configFilePath.LastIndexOf('\\') + 1);
		}

		protected virtual ExeConfigurationFileMap GetConfigFileMap()
		{
			ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap
			{
				LocalUserConfigFilename = GetConfigFileName(ModulSettingsConfigurationSectionName, isRoaming: false)
			};
			// The exe config stays the application's normal one; only the two user-level file
			// names are redirected.
			fileMap.ExeConfigFilename = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath;
			fileMap.RoamingUserConfigFilename = GetConfigFileName(ModulSettingsConfigurationSectionName, isRoaming: true);
			return fileMap;
		}

		protected virtual string GetConfigFileName(string cfgSectionName, bool isRoaming)
		{
			ExeConfigurationFileMap modulFileMap = new ExeConfigurationFileMap();
			modulFileMap.LocalUserConfigFilename = ModulConfigFilePath;
			modulFileMap.RoamingUserConfigFilename = ModulConfigFilePath;
			modulFileMap.ExeConfigFilename = ModulConfigFilePath;
			// The module's own .config is mapped for all three levels and opened at
			// PerUserRoamingAndLocal.
			Configuration modulConfig = ConfigurationManager.OpenMappedExeConfiguration(modulFileMap, ConfigurationUserLevel.PerUserRoamingAndLocal);
			Configuration userConfig = ConfigurationManager.OpenExeConfiguration(isRoaming ? ConfigurationUserLevel.PerUserRoaming : ConfigurationUserLevel.PerUserRoamingAndLocal);
			// The section must exist and be a SettingsConfigFileInfoSection; otherwise the as cast
			// yields null and reading FileName throws NullReferenceException. The file name is
			// joined to the folder of the standard user config for the requested level.
			return GetConfigDir(userConfig.FilePath) + (modulConfig.GetSection(cfgSectionName) as SettingsConfigFileInfoSection).FileName;
		}

		protected virtual Configuration GetUserConfiguration(ConfigurationUserLevel cfgLvl)
		{
			ExeConfigurationFileMap fileMap = GetConfigFileMap();
			// The GetConfigFileMap shown here never returns null; an override that does makes this
			// fall back to the standard user config for the level.
			if (fileMap == null)
			{
				return ConfigurationManager.OpenExeConfiguration(cfgLvl);
			}
			return ConfigurationManager.OpenMappedExeConfiguration(fileMap, cfgLvl);
		}

		private void GetUserSettings(string configFilePath, string specialSettingsName, ref SettingsPropertyValueCollection collection)
		{
			// The settings group name arrives here as specialSettingsName.
			SettingsManager.Load(configFilePath, specialSettingsName);
			foreach (SettingsPropertyValue propertyValue in collection)
			{
				// Only user-scope properties are touched; others keep the value already in the
				// collection.
				if (SettingsPropertyUtil.IsUserScopeSettings(propertyValue.Property))
				{
					object settingValue = SettingsManager.GetSettingValue(propertyValue.Name);
					// A null from the manager keeps the value set earlier, either the default or
					// the one read from the local file.
					if (settingValue == null)
					{
						settingValue = propertyValue.SerializedValue;
					}
					propertyValue.SerializedValue = settingValue;
					propertyValue.IsDirty = false;
				}
			}
		}
	}
}
