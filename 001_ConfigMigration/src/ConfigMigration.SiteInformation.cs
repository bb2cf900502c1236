/*
 * Moves a site's address, format and logo details from an ini file and a sites.xml settings file
 * into a site model that the site manager loads and saves. LoadSiteInformation fills the shared
 * _siteModel field. MigrateSiteInformation overwrites that model's fields from the SITE element
 * matching the ini's site name, and may fill the shared _memoryStream with logo bytes.
 * SaveSiteInformation passes both fields to the site manager. Migration assigns into _siteModel
 * without a null check, so a model must already exist, and saving carries migrated values only
 * after migration has run.
 */
using ConfigMigration.Contracts;
using File = System.IO.File;
using FileNotFoundException = System.IO.FileNotFoundException;
using MemoryStream = System.IO.MemoryStream;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Documents;
using IOPath = System.IO.Path;
using System;
using System.Linq;
using System.Xml;
using XmlDocument = System.Xml.XmlDocument;
using XmlNode = System.Xml.XmlNode;

namespace ConfigMigration
{
    public partial class ConfigMigration : IConfigMigration
    {
        #region Methods

        /// <summary>
        /// Loads the stored site model into _siteModel; any failure from the site manager is
        /// rethrown as InvalidOperationException with the original as inner exception.
        /// </summary>
        private void LoadSiteInformation()
        {
            Logger.Debug($"[{nameof(LoadSiteInformation)}] Enter");

            try
            {
                var currentSite = SiteManager.LoadConfiguration();
                // A null result leaves _siteModel at whatever value it already had, so a later
                // migration can still fail on a null model.
                if (currentSite != null)
                {
                    _siteModel = currentSite;
                }
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException($"[{nameof(LoadSiteInformation)}] An exception was caught during " +
                                                    $"migration task!", exc);
            }
            finally
            {
                // Runs on both success and failure, so the exit message is logged even when the
                // wrapped exception propagates.
                Logger.Debug($"[{nameof(LoadSiteInformation)}] Exit end");
            }
        }

        /// <summary>
        /// Persists _siteModel together with _memoryStream, which holds the logo bytes only if
        /// migration found the logo file.
        /// </summary>
        private void SaveSiteInformation()
        {
            Logger.Debug($"[{nameof(SaveSiteInformation)}] Enter");

            try
            {
                SiteManager.SaveConfiguration(_siteModel, _memoryStream);

                // Logged only on success, unlike the load and migrate steps, which log exit in a
                // finally block.
                Logger.Debug($"[{nameof(SaveSiteInformation)}] Exit end");
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException($"[{nameof(SaveSiteInformation)}] An exception was caught " +
                                                    $"during migration task!", exc);
            }
        }

        /// <summary>
        /// Reads the active site name from the ini file, looks up its SITE element in sites.xml and
        /// copies each field into _siteModel. If sites.xml or the element is missing, only the name
        /// is set and the other fields are blanked.
        /// </summary>
        private void MigrateSiteInformation()
        {
            Logger.Debug($"[{nameof(MigrateSiteInformation)}] Enter");

            try
            {
                var filePathSidexisIni = IOPath.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");

                // This exception, like the empty-name one below, is caught by the outer handler,
                // so callers receive an InvalidOperationException whose inner exception is the
                // FileNotFoundException.
                if (!File.Exists(filePathSidexisIni))
                {
                    throw new FileNotFoundException($"[{nameof(MigrateSiteInformation)}] Sidexis.ini '" +
                                                    $"{filePathSidexisIni}' could not be found. Migration task " +
                                                    $"will not be performed.");
                }

                var iniDoc = new IniDocument();
                iniDoc.Load(filePathSidexisIni);

                // Reads the Site key of the INSTALL section, with an empty default so that a
                // missing key reaches the emptiness check instead of yielding null.
                var nameOfCurrentSiteConfiguration = iniDoc.ReadSingleValueWithDefault("INSTALL", "Site", string.Empty);
                // A name of only spaces passes this check and later takes the alternative lookup
                // path in GetSiteConfigurationFromSitesXml.
                if (string.IsNullOrEmpty(nameOfCurrentSiteConfiguration))
                {
                    throw new ArgumentException("[MigrateSiteInformation] Name of current site configuration is empty. " +
                                                "Migration task will not be performed.");
                }

                Logger.Info($"[{nameof(MigrateSiteInformation)}] Name of current site configuration is '" +
                            $"{nameOfCurrentSiteConfiguration}'");

                // Defaults used when no SITE element is found: the name comes from the ini file
                // and the other fields are empty, except the format template.
                var nameValue     = nameOfCurrentSiteConfiguration;
                var addNameValue  = "";
                var streetValue   = "";
                var cityValue     = "";
                var zipValue      = "";
                var countryValue  = "";
                var emailValue    = "";
                var telephoneValue = "";
                var faxValue      = "";
                var webValue      = "";
                var formatValue   = "[NAME][CRLF][STREET][CRLF][ZIP] [CITY][CRLF][EMAIL]";
                var logoValue     = "";

                var filePathSitesXml = IOPath.Combine(PDataPath, "Settings", "sites.xml");

                if (File.Exists(filePathSitesXml))
                {
                    var siteNodeCurrent = GetSiteConfigurationFromSitesXml(filePathSitesXml, nameOfCurrentSiteConfiguration);

                    if (siteNodeCurrent != null)
                    {
                        nameValue      = GetXmlNodeValue(siteNodeCurrent, "NAME"      );
                        addNameValue   = GetXmlNodeValue(siteNodeCurrent, "ADDNAME"   );
                        streetValue    = GetXmlNodeValue(siteNodeCurrent, "STREET"    );
                        cityValue      = GetXmlNodeValue(siteNodeCurrent, "CITY"      );
                        zipValue       = GetXmlNodeValue(siteNodeCurrent, "ZIP"       );
                        countryValue   = GetXmlNodeValue(siteNodeCurrent, "COUNTRY"   );
                        emailValue     = GetXmlNodeValue(siteNodeCurrent, "EMAIL"     );
                        telephoneValue = GetXmlNodeValue(siteNodeCurrent, "TELEPHONE" );
                        faxValue       = GetXmlNodeValue(siteNodeCurrent, "FAX"       );
                        webValue       = GetXmlNodeValue(siteNodeCurrent, "WEB"       );
                        // GetXmlNodeValue returns an empty string for a missing child, so a SITE
                        // element without FORMAT replaces the default template with "" rather than
                        // keeping it.
                        formatValue    = GetXmlNodeValue(siteNodeCurrent, "FORMAT"    );
                        logoValue      = GetXmlNodeValue(siteNodeCurrent, "LOGO"      );
                    }
                    else
                    {
                        Logger.Warn($"[{nameof(MigrateSiteInformation)}] Could not get site configuation from sites.xml '" +
                                    $"{filePathSitesXml}'. Creating site configuration model with name '" +
                                    $"{nameOfCurrentSiteConfiguration}' only.");
                    }
                }
                else
                {
                    Logger.Warn($"[{nameof(MigrateSiteInformation)}] Sites.xml '{filePathSitesXml}' could not be found. " +
                                $"Creating site configuration model with name '{nameOfCurrentSiteConfiguration}' only.");
                }

                // Every field is overwritten, including with empty strings, so values already in
                // the loaded model are not kept.
                _siteModel.Name        = nameValue;
                _siteModel.AdditionalInfo = addNameValue;
                _siteModel.Street      = streetValue;
                _siteModel.Zip         = zipValue;
                _siteModel.City        = cityValue;
                _siteModel.Country     = countryValue;
                _siteModel.EMail       = emailValue;
                _siteModel.Phone       = telephoneValue;
                _siteModel.Fax         = faxValue;
                _siteModel.WebAddress  = webValue;
                _siteModel.Format      = formatValue;

                // With an empty logoValue, Combine yields the Settings directory itself, and
                // File.Exists is false for a directory, so no logo is set.
                var filePathLogo = IOPath.Combine(PDataPath, "Settings", logoValue);

                if (File.Exists(filePathLogo))
                {
                    _siteModel.LogoFilename = logoValue;
                    // The whole file is read into memory here. When no logo exists, _memoryStream
                    // keeps its previous value for SaveSiteInformation.
                    _memoryStream   = new MemoryStream(File.ReadAllBytes(filePathLogo));
                }

                Logger.Info($"[{nameof(MigrateSiteInformation)}] The following site information was found and will be migrated:");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] NAME      = '" + nameValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] ADDNAME   = '" + addNameValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] STREET    = '" + streetValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] ZIP       = '" + zipValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] CITY      = '" + cityValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] COUNTRY   = '" + countryValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] TELEPHONE = '" + telephoneValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] FAX       = '" + faxValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] EMAIL     = '" + emailValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] WEB       = '" + webValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] LOGO      = '" + logoValue + "'");
                Logger.Info($"[{nameof(MigrateSiteInformation)}] FORMAT    = '" + formatValue + "'");
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException($"[{nameof(MigrateSiteInformation)}] An exception was " +
                                                    $"caught during migration task!", exc);
            }
            finally
            {
                Logger.Debug($"[{nameof(MigrateSiteInformation)}] Exit end");
            }
        }

        /// <summary>
        /// Chooses the lookup by name. A blank or whitespace name (for example " ") triggers the
        /// alternative search; any other name is matched exactly.
        /// </summary>
        private XmlNode GetSiteConfigurationFromSitesXml(string filePathSitesXml, string nameOfCurrentSiteConfiguration)
        {
            XmlNode siteConfiguration = null;

            if (string.IsNullOrWhiteSpace(nameOfCurrentSiteConfiguration))
            {
                siteConfiguration = GetAlternativeSiteConfiguration(filePathSitesXml);
            }
            else
            {
                siteConfiguration = GetCurrentSiteConfiguration(filePathSitesXml, nameOfCurrentSiteConfiguration);
            }

            return siteConfiguration;
        }

        /// <summary>
        /// Returns the first /SITES/SITE element that has a NAME child equal to the given name, or
        /// null. Load and XPath errors are not caught here and propagate to
        /// MigrateSiteInformation's handler.
        /// </summary>
        private XmlNode GetCurrentSiteConfiguration(string filePathSitesXml, string nameOfCurrentSiteConfiguration)
        {
            Logger.Debug($"[{nameof(GetCurrentSiteConfiguration)}] Enter");

            XmlNode siteConfiguration = null;

            try
            {
                Logger.Warn($"[{nameof(GetCurrentSiteConfiguration)}] Trying to get current site configuration '" +
                            $"{nameOfCurrentSiteConfiguration}' from sites.xml '{filePathSitesXml}'.");

                var xmlDocSitesXml = new XmlDocument();
                xmlDocSitesXml.Load(filePathSitesXml);

                var xPathQuery = "/SITES/SITE";
                // InnerText comparison is ordinal and case-sensitive, so "Main" matches
                // <NAME>Main</NAME> but not "main" or " Main".
                siteConfiguration = xmlDocSitesXml.SelectNodes(xPathQuery).Cast<XmlNode>()
                    .FirstOrDefault(x => x.SelectNodes("NAME").Cast<XmlNode>()
                        .Any(n => n.InnerText == nameOfCurrentSiteConfiguration));

                if (siteConfiguration == null)
                {
                    Logger.Error($"[{nameof(GetCurrentSiteConfiguration)}] The name of the current site configuration '" +
                                 $"{nameOfCurrentSiteConfiguration}' could not be found in sites.xml '" +
                                 $"{filePathSitesXml}'.");

                    return siteConfiguration;
                }
            }
            finally
            {
                // Logs exit on every path, including the early null return and exceptions from
                // XmlDocument.Load.
                Logger.Debug($"[{nameof(GetCurrentSiteConfiguration)}] Exit end");
            }

            return siteConfiguration;
        }

        /// <summary>
        /// Scans /SITES/SITE elements in document order and returns the first that passes the child
        /// test below, or null when none does.
        /// </summary>
        private XmlNode GetAlternativeSiteConfiguration(string filePathSitesXml)
        {
            Logger.Debug($"[{nameof(GetAlternativeSiteConfiguration)}] Enter");

            XmlNode siteConfiguration = null;

            try
            {
                Logger.Warn($"[{nameof(GetAlternativeSiteConfiguration)}] Trying to get an alternative " +
                            $"site configuration.");

                var xmlDocSitesXml = new XmlDocument();
                xmlDocSitesXml.Load(filePathSitesXml);

                var xPathQuery = "/SITES/SITE";
                var siteConfigurationNodes = xmlDocSitesXml.SelectNodes(xPathQuery);

                // The loop breaks on the first match, so later qualifying SITE elements are
                // ignored.
                foreach (XmlNode siteConfigurationNode in siteConfigurationNodes)
                {
                    // Try to find at least one inactive site configuration that is not empty or default that can be migrated.
                    if (siteConfigurationNode.Cast<XmlNode>().Any(x => x.OuterXml == "<SITE INACTIVE = \"TRUE\" AS_TEAMVW = \"FALSE\"/>"))
                    {
                        siteConfiguration = siteConfigurationNode;
                        break;
                    }
                }

                if (siteConfiguration == null)
                {
                    Logger.Error($"[{nameof(GetAlternativeSiteConfiguration)}] Could not find an alternative " +
                                 $"site configuration in sites.xml '{filePathSitesXml}'.");

                    return siteConfiguration;
                }
            }
            finally
            {
                Logger.Debug($"[{nameof(GetAlternativeSiteConfiguration)}] Exit end");
            }

            return siteConfiguration;
        }

        /// <summary>
        /// Returns the InnerText of the first child matched by the relative XPath name. It falls
        /// back to defaultValue when site is null or no such child exists; an empty element yields
        /// "" and not the default.
        /// </summary>
        private string GetXmlNodeValue(XmlNode site, string name, string defaultValue = "")
        {
            return null != site ? site.SelectSingleNode(name)?.InnerText ?? defaultValue : defaultValue;
        }

        #endregion Methods
    }
}
