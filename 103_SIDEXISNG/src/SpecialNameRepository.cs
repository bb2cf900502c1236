/*
 * Exposes named paths, URLs, site details and settings as string properties. The values come from
 * the media-share resolver, the legacy settings, the site manager, the global categorized
 * configuration, the registry, app config and the application base directory. Paths built from the
 * media shares go through one helper chain: the UNC path's localhost host is replaced by the
 * machine name, then a trailing backslash is added. The emigration and reminder setters, and the
 * tooth-scheme setter, load the global or site configuration, change one entry and store the
 * result again. Read-only values are recomputed on every get, so nothing is cached in the
 * instance.
 */
namespace SIDEXISNG
{
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Emigration;
    using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
    using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
    using Evvovik.SidexisXGStub.RenbeDex;
    using Evvovik.SidexisXGStub.RenbeDex.Contracts;
    using SIDEXISNG.OptMan;
    using SIDEXISNG.OptMan.Services;

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml;

    using Microsoft.Win32;

    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
    using VelnoLin.Business.SiteManagement.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Services.Core;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Configuration;
    using VelnoLin.Tools.Exceptions;

    /// <summary>
    /// Every property returns a string, including numbers, flags and XML fragments, so callers can
    /// treat all values the same way by name.
    /// </summary>
    public class SpecialNameRepository
    {
        /// <summary>
        /// Represents media share for media share based on local filesystem or network or unc path based filesystem.
        /// </summary>
        private readonly MediaShareResolver _mediaShareResolver;

        /// <summary>
        /// The sidexis xg legacy settings
        /// </summary>
        private readonly ISidexisXGLegacySettings _sidexisXgLegacySettings;

        /// <summary>
        /// The site manager
        /// </summary>
        private readonly ISiteManager _siteManager;

        /// <summary>
        /// the velnoLin Configuration manager.
        /// </summary>
        private readonly IOwsCategorizedConfiguration _configuration;

        /// <summary>
        /// logger variable
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Each dependency is required; a null argument throws ArgumentNullException before any
        /// field is set, so an instance never exists in a partly built state.
        /// </summary>
        public SpecialNameRepository(
            MediaShareResolver mediaShareResolver,
            ISidexisXGLegacySettings sidexisXgLegacySettings,
            ISiteManager siteManager,
            IOwsCategorizedConfiguration configuration,
            ILoggerService loggerService)
        {
            this._mediaShareResolver = mediaShareResolver ?? throw new ArgumentNullException(nameof(mediaShareResolver));
            this._sidexisXgLegacySettings = sidexisXgLegacySettings ?? throw new ArgumentNullException(nameof(sidexisXgLegacySettings));
            this._siteManager = siteManager ?? throw new ArgumentNullException(nameof(siteManager));
            this._configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            // The logger is requested for the runtime type, so a subclass would log under its own
            // type name rather than this one.
            this._logger = (loggerService ?? throw new ArgumentNullException(nameof(loggerService))).GetLogger(this.GetType());
        }

        [DllImport("kernel32", EntryPoint = "GetLongPathName")]
        private static extern int GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, int bufSize);

        #region Getter

        public string SidexisPath
        {
            // Passing false makes the helper return the folder of the registered executable with a
            // trailing backslash instead of the file path, or an empty string when the
            // registration or file is missing.
            get { return this.GetSidexisLocation(false); }
        }

        public string LogPath
        {
            // Built from CommonApplicationData plus two fixed subfolders, so the result is the
            // same for every user on the machine and always ends with a backslash.
            get { return NgHelper.EnsurePostfixBackSlash(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", "Log")); }
        }

        public string SidexisInfo
        {
            get
            {
                var prettyVersion = this._sidexisXgLegacySettings.PrettyVersion;
                var version = this._sidexisXgLegacySettings.XgFormatedVersion;
                var applicationName = this._sidexisXgLegacySettings.ApplicationName;
                // The three settings values are concatenated straight into the attribute quotes to
                // form a single empty-bodied element.
                return "<SIDEXISINFO appname=\"" + applicationName + "\" prettyversion=\"" + prettyVersion + "\" version=\"" + version + "\"></SIDEXISINFO>";
            }
        }

        public string SidexisSecuredAppServiceRootUrl
        {
            get
            {
                var serviceConsumerConfig = VelnoLin.Tools.Configuration.ServiceConsumerConfiguration.GetInstance();

                return $"{serviceConsumerConfig.SecuredAppServicesHttpTransport}://{serviceConsumerConfig.Server}:{serviceConsumerConfig.SecuredAppServicesPort}/{serviceConsumerConfig.AppServicesUrlRoot}";
            }
        }

        public string SidexisHighlySecuredAppServiceRootUrl
        {
            get
            {
                var serviceConsumerConfig = VelnoLin.Tools.Configuration.ServiceConsumerConfiguration.GetInstance();

                // Same shape as the secured URL above, but the port comes from the high-secured
                // setting while transport, server and root are shared.
                return $"{serviceConsumerConfig.SecuredAppServicesHttpTransport}://{serviceConsumerConfig.Server}:" +
                       $"{serviceConsumerConfig.HighSecuredAppServicesPort}/{serviceConsumerConfig.AppServicesUrlRoot}";
            }
        }

        public string SystemLanguage
        {
            get
            {
                // The current thread culture name is mapped by the localization helper and then
                // formatted with the invariant culture, so the text does not depend on the
                // caller's locale.
                return SidexisLocalization.CreateSpecificCultureForXG(
                    CultureInfo.CurrentCulture.Name).ToString(CultureInfo.InvariantCulture);
            }
        }

        public string UserLanguage
        {
            get
            {
                // The user culture identifier comes from the localization helper and is formatted
                // invariantly, like SystemLanguage.
                return SidexisLocalization.GetUserCultureLCIDForXG().ToString(CultureInfo.InvariantCulture);
            }
        }

        public string DBDataPath
        {
            // Returns the same value as DBDataPathMaster: the media share UNC path with localhost
            // replaced by the machine name and a trailing backslash.
            get { return this.GetPDataPathWithMachineName(); }
        }

        public string DBDataPathLegacy
        {
            get
            {
                var dbPathLegacy = this._sidexisXgLegacySettings.XGLegacyPath;
                this._logger.Debug($"[DBDataPathLegacy] DBDataPathLegacy = '{dbPathLegacy}'");

                // An empty value or one of the literal markers NONE or NOACCESS is treated as
                // unset and makes the getter throw instead of returning a path.
                if (!SpecialNameRepository.CheckIfAttributeIsSet(dbPathLegacy))
                {
                    throw new OwsInvalidArgumentException("[DBDataPathLegacy] Value is not set '{0}'.", dbPathLegacy);
                }

                return NgHelper.EnsurePostfixBackSlash(dbPathLegacy);
            }
        }

        /// <summary>
        /// Constant answer, so a successful read only shows that this repository could be reached.
        /// </summary>
        public string OptManProbing
        {
            get { return "running"; }
        }

        public string DBDataPathMaster
        {
            get { return this.GetPDataPathWithMachineName(); }
        }

        public string CentralEraserPluginPath
        {
            get
            {
                var securePath = this.GetSecurePDataPathWithMachineName();

                // The secure share path already ends with a backslash; Path.Combine appends the
                // two fixed subfolders and a final backslash is ensured again.
                return NgHelper.EnsurePostfixBackSlash(Path.Combine(securePath, "RawDataEraser", "ServerPlugins"));
            }
        }

        public string PracticeLogoFile
        {
            get
            {
                var publicTargetFolder = string.Empty;
                var fileNameLogo = string.Empty;
                try
                {
                    // The target folder is the normal media share with localhost replaced by the
                    // machine name, so the written logo file is reachable from other machines by
                    // UNC path.
                    publicTargetFolder = this.ReplaceLocalHostByComputerNameInMediaSharePath();

                    var siteModel = this._siteManager.LoadConfiguration();
                    fileNameLogo = siteModel.LogoFilename;

                    var logoStream = siteModel.LogoStream;

                    // Writes the logo bytes into the share and returns the written path, or an
                    // empty string when the name, stream or folder is missing.
                    var returner = this.UpdatePublicPracticeLogoFile(fileNameLogo, logoStream, publicTargetFolder);

                    // The stream taken from the site model is disposed here once the copy has been
                    // made.
                    logoStream?.Dispose();

                    if (returner != string.Empty)
                    {
                        return returner;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while loading the site or writing the file is logged and not
                    // rethrown; the getter then falls through to the empty-string result below.
                    this._logger.Error("An exception was caught during call to PracticeLogoFile", ex);
                }

                // Reached both after an exception and when the update helper returned an empty
                // string; the folder and file name are logged to show which input was missing.
                this._logger.Warn("Couldn't construct a valid PracticeLogoFile path. Returning an empty string instead.");
                this._logger.Warn($"uncPathToMediaShare = '{publicTargetFolder}'");
                this._logger.Warn($"fileNameLogo        = '{fileNameLogo}'");
                return string.Empty;
            }
        }

        public string SidexisLogoFile
        {
            get
            {
                var optmanSettings = (NameValueCollection)ConfigurationManager.GetSection("optManSettings");

                // A missing optManSettings section or a missing SidexisLogoFile key both leave
                // logoName null and lead to an empty result.
                var logoName = optmanSettings?["SidexisLogoFile"];
                if (logoName != null)
                {
                    // The logo is looked up in an XG subfolder next to the executing assembly, for
                    // example <assembly folder>\XG\logo.png for the configured name logo.png.
                    return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "XG", logoName);
                }

                return string.Empty;
            }
        }

        public string SiteCurrent
        {
            // Single quotes, double quotes and angle brackets in the site name are turned into
            // spaces before it is returned.
            get { return ChangeBadChar(this._siteManager.LoadConfiguration().Name); }
            set { }
        }

        public string SiteCollection
        {
            get
            {
                var site = this._siteManager.LoadConfiguration();
                var document = new XmlDocument();
                var sitesNode = document.CreateElement("SITES");
                document.AppendChild(sitesNode);

                // Without a loaded site the result is the bare root element, an empty SITES
                // element, rather than null.
                if (site == null)
                {
                    return document.OuterXml;
                }

                var siteNode = document.CreateElement("SITE");
                sitesNode.AppendChild(siteNode);

                // Every text field is defaulted to empty when null and then cleaned of quotes and
                // angle brackets, so each child element exists even for missing data.
                siteNode.AppendChild(document.CreateElement("NAME")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.Name, string.Empty));
                siteNode.AppendChild(document.CreateElement("ADDNAME")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.AdditionalInfo, string.Empty));
                siteNode.AppendChild(document.CreateElement("STREET")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.Street, string.Empty));
                siteNode.AppendChild(document.CreateElement("ZIP")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.Zip, string.Empty));
                siteNode.AppendChild(document.CreateElement("CITY")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.City, string.Empty));
                siteNode.AppendChild(document.CreateElement("COUNTRY")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.Country, string.Empty));
                siteNode.AppendChild(document.CreateElement("TELEPHONE")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.Phone, string.Empty));
                siteNode.AppendChild(document.CreateElement("FAX")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.Fax, string.Empty));
                siteNode.AppendChild(document.CreateElement("EMAIL")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.EMail, string.Empty));
                siteNode.AppendChild(document.CreateElement("WEB")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.WebAddress, string.Empty));
                siteNode.AppendChild(document.CreateElement("LOGO")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.LogoFilename, string.Empty));
                siteNode.AppendChild(document.CreateElement("FORMAT")).InnerText = ChangeBadChar(ObjectExtensions.GetValueOrDefault(site.Format, string.Empty));
                // The display text is built from the Format template; line breaks are turned into
                // the marker ||r|n|| so the node holds a single line, for example "Name\r\nCity"
                // becomes "Name||r|n||City".
                siteNode.AppendChild(document.CreateElement("DISPLAY")).InnerText = ChangeBadChar(this.GetValueForDisplayNodeOrDefault(site).Replace("\r\n", "||r|n||"));

                return document.OuterXml;
            }
        }

        #endregion Setter, Getter

        /// <summary>
        /// Replaces each of ', ", &lt; and &gt; with a space, so the length of the string stays the
        /// same.
        /// </summary>
        private static string ChangeBadChar(string input)
        {
            var badChar = new Dictionary<string, string>() { { "\'", " " }, { "<", " " }, { ">", " " }, { "\"", " " } };
            // Applies each replacement in turn to the running result; for example "A<B>" becomes
            // "A B ".
            return badChar.Aggregate(input, (current, token) => current.Replace(token.Key, token.Value));
        }

        /// <summary>
        /// Gets media share path.
        /// </summary>
        /// <returns></returns>
        private string GetPDataPathWithMachineName()
        {
            // The share path goes through localhost replacement first and then gets a trailing
            // backslash ensured, so callers can append file names directly.
            var pDataPath = this.ReplaceLocalHostByComputerNameInMediaSharePath();
            return NgHelper.EnsurePostfixBackSlash(pDataPath);
        }

        /// <summary>
        /// Gets the secure data path (RawData, etc).
        /// </summary>
        /// <returns></returns>
        private string GetSecurePDataPathWithMachineName()
        {
            var securePDataPath = this.ReplaceLocalHostByComputerNameInSecureMediaSharePath();
            return NgHelper.EnsurePostfixBackSlash(securePDataPath);
        }

        /// <summary>
        /// Replaces the local host by computer name in media share path.
        /// </summary>
        /// <returns></returns>
        private string ReplaceLocalHostByComputerNameInMediaSharePath()
        {
            // Builds the replacement prefix with its leading double backslash and trailing
            // backslash, so only a whole host segment is swapped.
            var computerName = @"\\" + Environment.MachineName + @"\";
            // String.Replace is ordinal and case-sensitive: \\localhost\share becomes \\PC01\share
            // on machine PC01, but a path written as \\LOCALHOST\share is left unchanged.
            return this._mediaShareResolver.GetMediaShare().UncPath.Replace(@"\\localhost\", computerName);
        }

        /// <summary>
        /// Replaces the local host by computer name in secure media share path.
        /// </summary>
        /// <returns></returns>
        private string ReplaceLocalHostByComputerNameInSecureMediaSharePath()
        {
            var computerName = @"\\" + Environment.MachineName + @"\";
            var secureMediaShare = this._mediaShareResolver.GetSecureMediaShare().UncPath;
            return secureMediaShare.Replace(@"\\localhost\", computerName);
        }

        /// <summary>
        /// Expands the site's Format template by replacing bracketed tokens with the site's field
        /// values; returns an empty string when the template is null or empty.
        /// </summary>
        private string GetValueForDisplayNodeOrDefault(ISiteModel siteConfiguration)
        {
            var placeholders = new
            {
                pairs = new Dictionary<string, string>()
            };

            // A token is registered only when its field is not null, so for a null field the token
            // such as [NAME] stays as literal text in the output.
            siteConfiguration.Name.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[NAME]", i));
            siteConfiguration.AdditionalInfo.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[ADDNAME]", i));
            siteConfiguration.Street.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[STREET]", i));
            siteConfiguration.Zip.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[ZIP]", i));
            siteConfiguration.City.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[CITY]", i));
            siteConfiguration.Country.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[COUNTRY]", i));

            siteConfiguration.Phone.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[TELEPHONE]", i));
            siteConfiguration.Fax.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[FAX]", i));
            siteConfiguration.EMail.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[EMAIL]", i));
            siteConfiguration.WebAddress.InvokeOnInstanceIfNotNull(i => placeholders.pairs.Add("[WEB]", i));

            // [CRLF] is always registered and expands to a Windows line break, which
            // SiteCollection later encodes again.
            placeholders.pairs.Add("[CRLF]", "\r\n");
            var returner = siteConfiguration.Format;
            // The format check comes after the token table is built, so an empty template returns
            // early without any replacement work.
            if (string.IsNullOrEmpty(returner))
            {
                return string.Empty;
            }

            // Each token is replaced everywhere in the template; for example "[NAME][CRLF][CITY]"
            // with name Dent and city Bonn gives "Dent\r\nBonn".
            foreach (var pair in placeholders.pairs)
            {
                returner = returner.Replace(pair.Key, pair.Value);
            }

            return returner;
        }

        public string ToothScheme
        {
            get
            {
                // The getter reads the site manager flag directly: "1" for the ADA dental chart,
                // otherwise "0".
                return this._siteManager.IsDentalChartADA ? "1" : "0";
            }
            set
            {
                var loadConfiguration = this._siteManager.LoadConfiguration();
                // Only the exact string "1" selects ADA; any other value, including "0", null or
                // "true", selects FDI.
                loadConfiguration.IsAda = value == "1";
                // FDI is set as the opposite of ADA, so the two flags can never both be true or
                // both be false after a write.
                loadConfiguration.IsFdi = !loadConfiguration.IsAda;

                // The whole loaded site configuration is saved back, so every other site field is
                // written again with its just-loaded value.
                this._siteManager.SaveConfiguration(loadConfiguration, null);
            }
        }

        public string CacheRoot
        {
            get { return NgHelper.EnsurePostfixBackSlash(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evvovik", "Cache")); }
        }

        public string CentralSettingsPath
        {
            // Built on DBDataPathMaster, so it follows the media share with localhost replaced and
            // ends with a backslash.
            get { return NgHelper.EnsurePostfixBackSlash(Path.Combine(this.DBDataPathMaster, "XGSettings")); }
        }

        public string SiMoConFile
        {
            get
            {
                var programToExecute = string.Empty;

                var monitorConstancyReminderConfig = this._configuration.LoadGlobalConfigurationFor<ReminderConfiguration>();
                var reminders = monitorConstancyReminderConfig.ReminderCollection;
                // Picks the first reminder whose key contains MonitorConstancy (case-sensitive);
                // if none matches, the result stays an empty string.
                foreach (var reminder in reminders.Where(reminder => reminder.Key.Contains("MonitorConstancy")))
                {
                    programToExecute = reminder.ExecutingProgram;
                    // Only the first matching reminder is used, even if several keys contain the
                    // text.
                    break;
                }

                return programToExecute;
            }
            set
            {
                var monitorConstancyReminderConfig = this._configuration.LoadGlobalConfigurationFor<ReminderConfiguration>();
                var reminders = monitorConstancyReminderConfig.ReminderCollection;
                // The value is written only to the first matching reminder; with no match the
                // collection is stored unchanged.
                foreach (var reminder in reminders.Where(reminder => reminder.Key.Contains("MonitorConstancy")))
                {
                    reminder.ExecutingProgram = value;
                    break;
                }

                // The stored object is a new configuration that receives only the reminder
                // collection, not the other properties of the loaded instance.
                var updatedReminderConfiguration = new ReminderConfiguration()
                {
                    ReminderCollection = reminders
                };

                this._configuration.StoreGlobalConfigurationFor<ReminderConfiguration>(updatedReminderConfiguration);
            }
        }

        public string ShowPatientData
        {
            // The global HIPAA configuration is loaded on every read and turned into text by its
            // own ToHipaaString extension.
            get { return this._configuration.LoadGlobalConfigurationFor<HipaaConfiguration>().ToHipaaString(); }
        }

        public string ModulesPath
        {
            get
            {
                // BaseDirectory normally ends with a backslash, so the concatenation gives a
                // doubled separator; GetFullPath collapses it before the trailing backslash is
                // ensured.
                var returnValue = NormalizeFolderName(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\Modules\\"));
                this._logger.Debug("[ModulesPath] returnValue = '" + returnValue + "'");
                return returnValue;
            }
        }

        public string Sidexis4Path
        {
            get
            {
                var returnValue = NormalizeFolderName(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory));
                this._logger.Debug("[Sidexis4Path] returnValue = '" + returnValue + "'");
                return returnValue;
            }
        }

        public string DBStationMaster
        {
            get
            {
                // The provisioning proxy is called on every read; a failed call or an empty result
                // is logged and turned into an exception, so callers never get null here.
                var response = ProvisioningServiceProxy.GetLegacyData();
                if (!response.Succeeded || response.Result == null)
                {
                    this._logger.Log(response);
                    throw new OwsInvalidOperationException("Retrieving the legacy master station failed.");
                }

                return response.Result.MasterStation;
            }
        }

        public string SharedPath
        {
            get
            {
                // Same handling as ModulesPath, but for the Shared subfolder of the application
                // base directory.
                var returner = NormalizeFolderName(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "\\Shared\\"));
                this._logger.Debug($"[SharedPath] returnValue = '{returner}'");
                return returner;
            }
        }

        #region helper

        private string GetSidexisLocation(bool getFile = true)
        {
            this._logger.Debug("[GetSidexisLocation] Enter");

            // The 32-bit registry view of ClassesRoot is used, so the lookup finds the
            // registration written for 32-bit COM servers even in a 64-bit process.
            var key = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry32);
            // The LocalServer32 key of a COM class holds the executable path as its default value.
            var subkey = key.OpenSubKey(@"CLSID\{A5176796-B8FC-11D6-88BA-0050BF06B665}\LocalServer32");

            // A missing registration is not an error: the root key is closed and an empty string
            // is returned.
            if (subkey == null)
            {
                this._logger.Debug("[GetSidexisLocation] Could not open subkey 'SidexisExeKey'.");

                key.Close();
                return string.Empty;
            }

            // GetValue(null) reads the key's default value, which is taken as a file path and
            // checked for existence below.
            var sidexisLocation = subkey.GetValue(null).ToString();
            if (!File.Exists(sidexisLocation))
            {
                this._logger.Debug("[GetSidexisLocation] Could not find file '" + sidexisLocation + "'.");

                subkey.Close();
                key.Close();
                return string.Empty;
            }

            subkey.Close();
            key.Close();

            // The long path provider turns a path in short 8.3 form into its long form before it
            // is returned or split into a folder.
            sidexisLocation = new LongPathNameProvider(this._logger).TryGetLongPathName(sidexisLocation);

            // With getFile false only the folder is kept, with a trailing backslash, for example
            // C:\App\app.exe becomes C:\App\.
            if (!getFile)
            {
                sidexisLocation = NgHelper.EnsurePostfixBackSlash(Path.GetDirectoryName(sidexisLocation));
            }

            this._logger.Debug("[GetSidexisLocation] Exit end. Return value is '" + sidexisLocation + "'");

            return sidexisLocation;
        }

        /// <summary>
        /// In SIDEXIS 4 compare a incoming string to "NONE" / "NOACCESS".
        /// If the incoming string isn't set or it is "NONE" or "NOACCESS" the returnvalue is 'false'; otherwise 'true'.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        private static bool CheckIfAttributeIsSet(string attribute)
        {
            // Null and empty both count as unset.
            if (string.IsNullOrEmpty(attribute))
            {
                return false;
            }

            // Both marker comparisons are ordinal and case-sensitive, so "none" or "NoAccess"
            // count as set values.
            if (attribute == "NONE")
            {
                return false;
            }

            if (attribute.Equals("NOACCESS"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Normalizes the name of the folder by making sure that it ends on \ (i.e. D:\ remains D:\, D:\Temp would be converted to D:\Temp\.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns></returns>
        private static string NormalizeFolderName(string folderName)
        {
            // Null, empty or whitespace-only input gives an empty string, not a lone backslash.
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return string.Empty;
            }

            // Surrounding whitespace is trimmed before the check, so "D:\Temp " becomes
            // "D:\Temp\".
            var returner = folderName.Trim();
            if (returner.EndsWith("\\"))
            {
                return returner;
            }

            return returner + "\\";
        }

        #endregion helper;

        #region Emigrations Configuration

        /// <summary>
        /// Each emigration property maps to one key of the emigration INI section; every get and
        /// set loads the global configuration again, and a set stores it again.
        /// </summary>
        public string ForgetMax
        {
            get => this.GetEmigrationConfigurationKey("ForgetMax");
            set => this.SetEmigrationConfigurationKey("ForgetMax", value);
        }

        public string ForgetStart
        {
            get => this.GetEmigrationConfigurationKey("ForgetStart");
            set => this.SetEmigrationConfigurationKey("ForgetStart", value);
        }

        public string ForgetKeepDays
        {
            get => this.GetEmigrationConfigurationKey("ForgetKeepDays");
            set => this.SetEmigrationConfigurationKey("ForgetKeepDays", value);
        }

        public string ForgetTestInterval
        {
            get => this.GetEmigrationConfigurationKey("ForgetTestInterval");
            set => this.SetEmigrationConfigurationKey("ForgetTestInterval", value);
        }

        public string ForgetableTypeXI
        {
            get => this.GetEmigrationConfigurationKey("ForgetableTypeXI");
            set => this.SetEmigrationConfigurationKey("ForgetableTypeXI", value);
        }

        public string ForgetableTypeXC
        {
            get => this.GetEmigrationConfigurationKey("ForgetableTypeXC");
            set => this.SetEmigrationConfigurationKey("ForgetableTypeXC", value);
        }

        public string ForgetableTypeXP
        {
            get => this.GetEmigrationConfigurationKey("ForgetableTypeXP");
            set => this.SetEmigrationConfigurationKey("ForgetableTypeXP", value);
        }

        public string ForgetableTypeXS
        {
            get => this.GetEmigrationConfigurationKey("ForgetableTypeXS");
            set => this.SetEmigrationConfigurationKey("ForgetableTypeXS", value);
        }

        public string ForgetableTypeVI
        {
            get => this.GetEmigrationConfigurationKey("ForgetableTypeVI");
            set => this.SetEmigrationConfigurationKey("ForgetableTypeVI", value);
        }

        public string ForgetableTypeXV
        {
            get => this.GetEmigrationConfigurationKey("ForgetableTypeXV");
            set => this.SetEmigrationConfigurationKey("ForgetableTypeXV", value);
        }

        public string ForgetableTypeX
        {
            // The key used here is the literal text ForgetableTypeX? including the question mark,
            // not the property name.
            get => this.GetEmigrationConfigurationKey("ForgetableTypeX?");
            set => this.SetEmigrationConfigurationKey("ForgetableTypeX?", value);
        }

        public string ForgetableTypeV
        {
            get => this.GetEmigrationConfigurationKey("ForgetableTypeV?");
            set => this.SetEmigrationConfigurationKey("ForgetableTypeV?", value);
        }

        /// <summary>
        /// Gets the emigration configuration key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        private string GetEmigrationConfigurationKey(string key)
        {
            var returner = string.Empty;
            this._logger.Debug("GetEmigrationConfigurationKey(" + key + ")");

            // A fresh copy of the global emigration configuration is loaded for every read.
            var emigrationConfiguration = this._configuration.LoadGlobalConfigurationFor<EmigrationConfiguration>();
            try
            {
                // Any exception from the section indexer, such as a missing key, ends in the catch
                // below.
                returner = emigrationConfiguration.SiFileDbIni_EmigrationSection[key];
            }
            catch
            {
                // The original exception is dropped and replaced by an ArgumentException that
                // names the key, so the caller sees a failure rather than a value.
                throw new ArgumentException("EmigrationConfig can not get value from key [" + key + "]. " +
                                            "Using default value.");
            }

            return returner;
        }

        /// <summary>
        /// Sets the emigration configuration key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        private void SetEmigrationConfigurationKey(string key, string value)
        {
            this._logger.Debug($"SetEmigrationConfigurationKey({key}, {value} )");

            // Load, change one key, store: the whole configuration is written back, so concurrent
            // writers to other keys could overwrite each other's changes.
            var emigrationConfiguration = this._configuration.LoadGlobalConfigurationFor<EmigrationConfiguration>();
            emigrationConfiguration.SiFileDbIni_EmigrationSection[key] = value;
            // The stored object is the same instance that was loaded, so all other keys in the
            // section are kept with their loaded values.
            this._configuration.StoreGlobalConfigurationFor<EmigrationConfiguration>(emigrationConfiguration);
        }
        #endregion Emigrations Configuration

        private string UpdatePublicPracticeLogoFile(string logoFileName, MemoryStream logoStream, string publicTargetFolder)
        {
            string destinationPath;

            // A missing file name ends the method before the stream or folder is touched; no file
            // is written.
            if (string.IsNullOrEmpty(logoFileName))
            {
                return string.Empty;
            }

            // A null or unreadable stream also gives an empty result, which PracticeLogoFile
            // reports as a failure.
            if (logoStream == null || !logoStream.CanRead)
            {
                return string.Empty;
            }

            // Without a target folder nothing is written and the empty string tells the caller
            // that no path was produced.
            if (!string.IsNullOrEmpty(publicTargetFolder))
            {
                destinationPath = Path.Combine(publicTargetFolder, logoFileName);
                // FileMode.Create replaces an existing file of the same name, so the shared logo
                // always matches the current site logo.
                using (var destinationStream = File.Open(destinationPath, FileMode.Create))
                {
                    logoStream.Position = 0;
                    // MemoryStream.WriteTo copies the stream's entire contents into the file; the
                    // returned path is the folder joined with the logo file name.
                    logoStream.WriteTo(destinationStream);
                }

                return destinationPath;
            }

            return string.Empty;
        }
    }
}
