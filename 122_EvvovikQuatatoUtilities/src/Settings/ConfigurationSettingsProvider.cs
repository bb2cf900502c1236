/*
 * Keeps user-scoped settings in two per-user configuration files, a local one and a roaming one,
 * which are opened on first use through ConfigurationManager and then cached. Reads start every
 * property at its default and then lay values from the local file and then the roaming file over
 * it, so a roaming value wins where both files hold one. Writes send each dirty property to the
 * local or the roaming file according to SettingsPropertyUtil.IsRoamingSettings. All file access
 * goes through one shared ConfigurationUserSettingsManager, so every operation calls Load on it
 * before reading or setting values and Save afterward. Upgrade copies values from a
 * previous-version user.config into the current files.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Provider;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Evvovik.Quatato.Utilities.Settings
{
    public class ConfigurationSettingsProvider : SettingsProvider, IApplicationSettingsProvider
    {
        #region Fields

        /// <summary>
        /// One manager instance is reused by every operation, so its loaded file changes with each
        /// Load call and no state carries over between operations.
        /// </summary>
        private ConfigurationUserSettingsManager settingsManager;
        /// <summary>
        /// Cached per-user configurations. They stay null until first read, and Upgrade replaces
        /// them after it writes.
        /// </summary>
        private Configuration userLocalConfig;
        private Configuration userRoamingConfig;

        #endregion

        #region Constructors

        public ConfigurationSettingsProvider() : base() { }

        #endregion

        #region Properties

        /// <summary>
        /// Creates the manager on first access and returns the same instance after that.
        /// </summary>
        private ConfigurationUserSettingsManager SettingsManager
        {
            get
            {
                if (this.settingsManager == null)
                {
                    this.settingsManager = new ConfigurationUserSettingsManager();
                }
                return this.settingsManager;
            }
        }

        /// <summary>
        /// Opened once through GetUserConfiguration(false). Later reads reuse the cached object
        /// until Upgrade reopens it.
        /// </summary>
        private Configuration UserLocalConfig
        {
            get
            {
                if (this.userLocalConfig == null)
                {
                    this.userLocalConfig =
                        this.GetUserConfiguration(false);
                }

                return this.userLocalConfig;
            }
        }
        /// <summary>
        /// HasFile is false when no local user file has been written yet. Reset and
        /// GetPropertyValues skip the file in that case.
        /// </summary>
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

        /// <summary>
        /// Opened once through GetUserConfiguration(true). Later reads reuse the cached object
        /// until Upgrade reopens it.
        /// </summary>
        private Configuration UserRoamingConfig
        {
            get
            {
                if (this.userRoamingConfig == null)
                {
                    this.userRoamingConfig =
                        this.GetUserConfiguration(true);
                }

                return this.userRoamingConfig;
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

        #endregion
        #region IApplicationSettingsProvider Members

        /// <summary>
        /// Previous-version values are not served one at a time. Callers always get
        /// NotSupportedException, and upgrading happens only through Upgrade.
        /// </summary>
        public SettingsPropertyValue GetPreviousVersion
            (SettingsContext context, SettingsProperty property)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// A non-empty SettingsKey (after Trim) clears just that one setting name. An empty key
        /// clears every setting the manager lists for the group. Files that do not exist are left
        /// alone.
        /// </summary>
        public void Reset(SettingsContext context)
        {
            string settingsGroupName =
                context["GroupName"].ToString();
            string specialSettingsName =
                context["SettingsKey"].ToString().Trim();

            if (this.UserLocalConfigFileExists)
            {
                this.ResetUserSettings(
                    this.UserLocalConfigFilePath,
                    settingsGroupName,
                    specialSettingsName);
            }
            if (this.UserRoamingConfigFileExists)
            {
                this.ResetUserSettings(
                    this.UserRoamingConfigFilePath,
                    settingsGroupName,
                    specialSettingsName);
            }
        }
        /// <summary>
        /// Unlike Reset, this does not check HasFile first. After each pass the cached
        /// configuration is reopened so HasFile and FilePath reflect what Save just wrote.
        /// </summary>
        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
        {
            // local user
            this.Upgrade(
                this.UserLocalConfigFilePath,
                context,
                properties);
            // reload local user config
            this.userLocalConfig = this.GetUserConfiguration(false);

            // roaming user
            this.Upgrade(
                this.UserRoamingConfigFilePath,
                context,
                properties);
            // reload roaming user config
            this.userRoamingConfig = this.GetUserConfiguration(true);
        }

        #endregion

        #region SettingsProvider Members

        /// <summary>
        /// Returns the name of the first module of the assembly that contains this provider.
        /// Assigned values are ignored.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                string entryAssemblyFileName =
                   (string)Assembly.GetExecutingAssembly().GetModules()[0].Name;

                return entryAssemblyFileName;
            }

            set
            {
                // override to read only, do not set application name
            }
        }

        /// <summary>
        /// The result always holds one entry per requested property. A value missing from both
        /// files keeps its default, and IsDirty is false on every entry, so reading alone never
        /// triggers a save.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(
            SettingsContext context, SettingsPropertyCollection properties)
        {
            string settingsGroupName =
                context["GroupName"].ToString();

            SettingsPropertyValueCollection collection = new SettingsPropertyValueCollection();

            // step 1: fill in the default values of all properties
            foreach (SettingsProperty prop in properties)
            {
                SettingsPropertyValue setPropValue =
                    new SettingsPropertyValue(prop);
                setPropValue.SerializedValue = prop.DefaultValue;
                setPropValue.IsDirty = false;
                collection.Add(setPropValue);
            }

            // step 2: check if there is a local user config file
            if (this.UserLocalConfigFileExists)
            {
                this.GetUserSettings(
                    this.UserLocalConfigFilePath,
                    settingsGroupName,
                    ref collection);
            }

            // step 3: check if there is a roaming user config file
            if (this.UserRoamingConfigFileExists)
            {
                this.GetUserSettings(
                    this.UserRoamingConfigFilePath,
                    settingsGroupName,
                    ref collection);
            }

            return collection;
        }

        /// <summary>
        /// The name argument is discarded. The base class is always initialized with
        /// ApplicationName instead.
        /// </summary>
        public override void Initialize(string name, NameValueCollection values)
        {
            base.Initialize(this.ApplicationName, values);
        }

        /// <summary>
        /// Each pass handles only the dirty values whose roaming flag matches its target. The local
        /// pass leaves roaming values dirty, so the roaming pass that follows can still find them.
        /// </summary>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
        {
            string settingsGroupName =
                context["GroupName"].ToString();

            // save to local user config
            this.SetUserPropertyValues(settingsGroupName, values, false);

            // save to roaming
            this.SetUserPropertyValues(settingsGroupName, values, true);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Loads the chosen file and writes only the dirty properties of matching roaming kind. For
        /// example, with a default of "1", a serialized value of "1" or null is stored as null and
        /// clears the entry, while "2" is stored as "2". Save runs even when nothing matched.
        /// </summary>
        private void SetUserPropertyValues(
            string settingsGroupName,
            SettingsPropertyValueCollection values,
            bool isRoaming)
        {
            string configFilePath = isRoaming ? this.UserRoamingConfigFilePath : this.UserLocalConfigFilePath;
            this.SettingsManager.Load(
                configFilePath,
                settingsGroupName);

            // based on property value
            foreach (SettingsPropertyValue propValue in values)
            {
                if (propValue.IsDirty
                  && SettingsPropertyUtil.IsRoamingSettings(propValue.Property) == isRoaming
                    )
                {
                    // Equals compares the serialized value with DefaultValue as objects, so only
                    // an equal value of the same type counts as the default.
                    if (propValue.SerializedValue == null
                        || propValue.SerializedValue.Equals(propValue.Property.DefaultValue))
                    {
                        // default value, clear the stored setting
                        this.SettingsManager.SetSettingValue(
                            propValue.Name,
                            null);
                    }
                    else
                    {
                        // sets the property value if it was modified
                        this.SettingsManager.SetSettingValue(
                            propValue.Name,
                            propValue.SerializedValue.ToString());
                    }

                    // reset the dirty flag
                    propValue.IsDirty = false;
                }
            }

            this.SettingsManager.Save();
        }

        /// <summary>
        /// The SettingsManager must be loaded with this file before any SetSettingValue call.
        /// Setting a value to null is how a stored setting goes back to its default.
        /// </summary>
        private void ResetUserSettings(string configFilePath, string settingsGroupName, string specialSettingsName)
        {
            this.SettingsManager.Load(
                configFilePath,
                settingsGroupName);

            // sets default setting value to special settings (non-useranchorable settings)
            if (!string.Empty.Equals(specialSettingsName))
            {
                this.SettingsManager.SetSettingValue(specialSettingsName, null);
            }
            else
            {
                foreach (string settingName in this.SettingsManager.GetAllSettingNames())
                {
                    this.SettingsManager.SetSettingValue(settingName, null);
                }
            }

            this.SettingsManager.Save();
        }

        /// <summary>
        /// Looks for the newest version directory older than the one that holds filePath. If there
        /// is none, nothing happens.
        /// </summary>
        private void Upgrade(
            string filePath,
            SettingsContext context,
            SettingsPropertyCollection properties)
        {
            // get directory path
            string directoryPath =
                Path.GetDirectoryName(filePath);
            // get the latest directory older than the current one
            DirectoryInfo dir = SettingsPropertyUtil.GetPreviousVersionDirectory(directoryPath);

            // check if there is no such directory
            if (dir == null)
                return;

            // load previous version settings
            this.SettingsManager.Load(
                dir.FullName + "\\user.config",
                context["GroupName"].ToString());

            // backup all previous version settings
            Dictionary<string, string> prevDirBackupSettings =
                new Dictionary<string, string>();
            // The previous values are copied into a dictionary first, because the next Load
            // replaces what the shared manager holds.
            foreach (string settingName in this.SettingsManager.GetAllSettingNames())
            {
                prevDirBackupSettings.Add(
                    settingName,
                    this.SettingsManager.GetSettingValue(settingName));
            }

            // set previous settings to the current application version config
            this.SettingsManager.Load(
                filePath,
                context["GroupName"].ToString());
            // Only names that match a property in the collection are copied. For example, if the
            // previous file holds A and B and the properties contain only A, B is dropped.
            foreach (string prevSettingName in prevDirBackupSettings.Keys)
            {
                // obtain setting name
                var prevSettings = properties
                    .Cast<SettingsProperty>()
                    .Where(prop => prop.Name.Equals(prevSettingName))
                    .Select(prop => prop.Name);
                // Count() runs the query, and First() runs it again to get the matching name,
                // which equals prevSettingName.
                if (prevSettings.Count() != 0)
                {
                    // updates property value
                    this.SettingsManager.SetSettingValue(
                        prevSettings.First(),
                        prevDirBackupSettings[prevSettingName]);
                }
            }
            this.SettingsManager.Save();
        }

        /// <summary>
        /// PerUserRoaming opens the roaming user file. PerUserRoamingAndLocal opens the local user
        /// file, which ConfigurationManager merges over the roaming one.
        /// </summary>
        private Configuration GetUserConfiguration(bool isRoaming)
        {
            if (isRoaming)
            {
                return
                    (Configuration)ConfigurationManager.OpenExeConfiguration(
                    ConfigurationUserLevel.PerUserRoaming);
            }

            return
                ConfigurationManager.OpenExeConfiguration(
                    ConfigurationUserLevel.PerUserRoamingAndLocal);
        }

        /// <summary>
        /// The second parameter receives the settings group name from GetPropertyValues. Only
        /// user-scoped properties are touched.
        /// </summary>
        private void GetUserSettings(
            string configFilePath,
            string specialSettingsName,
            ref SettingsPropertyValueCollection collection)
        {
            this.SettingsManager.Load(configFilePath, specialSettingsName);

            foreach (SettingsPropertyValue propValue in collection)
            {
                // only user scoped settings
                if (!SettingsPropertyUtil.IsUserScopeSettings(propValue.Property)) continue;

                // A null from the file keeps the value already set, either the default or a value
                // from an earlier file. That is why calling this for the local file and then the
                // roaming file lets roaming values win.
                propValue.SerializedValue =
                    this.SettingsManager.GetSettingValue(propValue.Name)
                    ?? propValue.SerializedValue;
                propValue.IsDirty = false;
            }
        }

        #endregion
    }
}
