/*
 * Moves settings and files from the program path into the Sidexis4 subsystem path. The serial
 * number is read from the setup.ini call arguments into the site model. The Autopost section of
 * the subsystem sidexis.ini becomes a station-specific auto-postprocessing configuration. Several
 * files are copied, including ngmgm.xml with the icons it lists, the !langdb folder, and
 * sifiledb.ini with its ODBCSrc entry preserved. CopyNGMGMIcons reads ngmgm.xml from the target
 * folder, so CopyNGMGMXml must run before it. Methods with a try block wrap every failure in
 * InvalidOperationException; the others let exceptions pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ConfigMigration.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Documents;
using VelnoLin.Tools.Extensions;

namespace ConfigMigration
{
    public partial class ConfigMigration : IConfigMigration
    {
        /// <summary>
        /// Splits CLIENT/Aufruf on spaces and takes the first token containing "SERIALNUMBER=",
        /// removing that marker. For example, "prog.exe /x SERIALNUMBER=4711" yields "4711".
        /// </summary>
        private void MigrateSerialNumber()
        {
            Logger.Debug("[MigrateSerialNumber] Enter");

            try
            {
                //Insert serial value into siteConfig
                string setupFilePath = Path.Combine(PDataPath, @"Setup\Sidexis", "setup.ini");

                // This throw is caught by the catch below, so callers receive an
                // InvalidOperationException with the FileNotFoundException as its inner exception.
                if (!File.Exists(setupFilePath))
                {
                    throw new FileNotFoundException($"[MigrateSerialNumber] Setup.ini '{setupFilePath}' could not be found. Migration task will not be performed.");
                }

                IniDocument setupDoc = new IniDocument();
                setupDoc.Load(setupFilePath);

                // Splitting on a single space turns runs of spaces into empty tokens, which never
                // match the marker.
                string[] callArguments = setupDoc.ReadSingleValue("CLIENT", "Aufruf").Split(' ');

                string serialNr = string.Empty;

                foreach (var item in callArguments)
                {
                    if(item.Contains("SERIALNUMBER="))
                    {
                        serialNr = item.Replace("SERIALNUMBER=", string.Empty);
	                    break;
                    }
                }

                // Reached when no token matches, or when the matching token is exactly
                // "SERIALNUMBER=" and nothing follows it.
                if (serialNr == string.Empty)
                {
                    throw new InvalidOperationException($"[MigrateSerialNumber] Could not find serialnumber in setup.ini '{setupFilePath}'. Migration task could not be performed.");
                }

                // Only the in-memory site model is updated here; nothing is written to disk by
                // this method.
                _siteModel.SerialNumber = serialNr;

                Logger.Info($"[MigrateSerialNumber] The following value was found: Serialnumber = '{serialNr}'");
                Logger.Info($"[MigrateSerialNumber] This value was saved to siteConfiguration.SerialNumber.");
                Logger.Debug($"[MigrateSerialNumber] Exit end");
            }
            catch (Exception ex)
            {
                // Wraps both the method's own throws and any failure from IniDocument.
                throw new InvalidOperationException("[MigrateSerialNumber] An exception was caught during migration task!", ex);
            }
        }

        private void MigrateAutoPostprocessing()
        {
            Logger.Debug("[MigrateAutoPostprocessing] Enter");

            try
            {
                // Reads sidexis.ini from the subsystem path, not the program path, so its content
                // depends on whether CopySidexisIni has already run.
                string sidexisIniPath = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");

                if (!File.Exists(sidexisIniPath))
                {
                    throw new FileNotFoundException($"[MigrateAutoPostprocessing] Sidexis.ini '{sidexisIniPath}' could not be found. Migration task will not be performed.");
                }

                IniDocument sidexisDoc = new IniDocument();
                sidexisDoc.Load(sidexisIniPath);

                string sectionAutopost = ReadCompleteSectionWithDefault(sidexisDoc, "Autopost", string.Empty);
               
                // A missing or empty Autopost section is not an error: the method logs a warning
                // and stores no configuration.
                if (string.IsNullOrEmpty(sectionAutopost))
                {
                    Logger.Warn("[MigrateAutoPostprocessing] Could not read autopost section from sidexis ini. => Exit");
                    return;
                }

                // The returned list may be empty if no key initializes; it is still stored as the
                // configuration.
                var autoPostItems = CreateAutoPostprocConfigItems(sectionAutopost);

                var autoPostConfig = new AutoPostprocessingConfiguration { Items = autoPostItems };
                Configuration.StoreStationSpecificConfigurationFor(autoPostConfig);

                Logger.Debug("[MigrateAutoPostprocessing] Exit end");
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("[MigrateAutoPostprocessing] An exception was caught during migration task!", ex);
            }
        }

        /// <summary>
        /// Builds one candidate item per fixed key and keeps only those whose InitializeFromIni
        /// returns true. The result keeps the key order XI, XP, XC, XS, V.
        /// </summary>
        private List<AutoPostprocessingConfigurationItem> CreateAutoPostprocConfigItems(string sectionAutopost)
        {
            var result = new List<AutoPostprocessingConfigurationItem>();
            string[] keys = { "XI", "XP", "XC", "XS", "V" };
            foreach (string key in keys)
            {
                var config = new AutoPostprocessingConfigurationItem(key);
                if(config.InitializeFromIni(sectionAutopost))
                {
                    result.Add(config);
                }
            }

            return result;
        }

        private void CopyNGMGMXml()
        {
            Logger.Debug("[CopyNGMGMXml] Enter");

            // No try block here, so copy failures reach the caller unwrapped.
            string pathSource = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPath, @"Media\1031"));

            string pathTarget = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPathSidexis4Subsystem, @"Media\1031"));

            FileFacade.CopyFile(pathSource, pathTarget, "ngmgm.xml");

            Logger.Debug("[CopyNGMGMXml] Exit end");      
        }

        private void CopyNGMGMIcons()
        {
            Logger.Debug("[CopyNGMGMIcons] Enter");

            try
            {
                string pathSource = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPath, @"Media\1031"));

                string pathTarget = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPathSidexis4Subsystem, @"Media\1031"));

                // Reads the XML from the target folder, so it must already have been copied by
                // CopyNGMGMXml.
                string sourceFile = Path.Combine(pathTarget, "ngmgm.xml");

                if (!File.Exists(sourceFile))
                {
                    throw new FileNotFoundException($"[CopyNGMGMIcons] The ngmgm.xml '{sourceFile}' could not be found. Copying of icons will not be performed.");
                }

                var doc = new XmlDocument();
                doc.Load(sourceFile);

                XmlNodeList iconXml = doc.SelectNodes("/ITEMS/ITEM/ICON");

                // If no ICON nodes match, the loop below simply does nothing.
                if (iconXml == null)
                {
                    Logger.Warn("[CopyNGMGMIcons] Could not find xml nodes with xpath '/ITEMS/ITEM/ICON'. Copying of icons will not be performed.");
                    return;
                }

                foreach (XmlNode node in iconXml)
                {
                    string iconName = node.InnerText;

                    // The icon name is checked as a path on its own, relative to the process
                    // working directory or as an absolute path. An icon found that way is skipped.
                    if (File.Exists(iconName))
                    {
                        continue;
                    }

                    string iconSourcePath = Path.Combine(pathSource, iconName);

                    string iconTargetPath = Path.Combine(pathTarget, iconName);

                    // Icons listed in the XML but absent from the source folder are skipped
                    // silently.
                    if (!File.Exists(iconSourcePath))
                    {
                        continue;
                    }

                    // A target that does not exist is always copied. An existing target is copied
                    // over only when CompareFileDates returns true for the source and target.
                    if (File.Exists(iconTargetPath) && !FileFacade.CompareFileDates(iconSourcePath, iconTargetPath))
                    {
                        continue;
                    }

                    FileFacade.CopyFile(pathSource, pathTarget, iconName);
                }
            }
            catch (Exception ex)
            { 
                throw new InvalidOperationException("[CopyNGMGMIcons] An exception was caught during migration task!", ex);
            }

            Logger.Debug("[CopyNGMGMIcons] Exit end");
        }

        private void CopyNGPIManIni()
        {
            Logger.Debug("[CopyNGPIManIni] Enter");

            FileFacade.CopyFile(SidexisXgProgramPath, SidexisXgProgramPathSidexis4Subsystem, "ngpiman.ini");

            Logger.Debug("[CopyNGPIManIni] Exit end");
        }

        private void CopyLangDB()
        {
            Logger.Debug("[CopyLangDB] Enter");

            string pathSource = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPath, @"!langdb"));
            
            string pathTarget = FileFacade.EnsurePostfixBackSlash(Path.Combine(SidexisXgProgramPathSidexis4Subsystem , @"!langdb"));

            List<string> filesToIgnore = new List<string>();

            Dictionary<string, string> filesToCheckContent = new Dictionary<string, string>();

            // Copies the whole !langdb folder with the flag set to true and empty ignore and
            // content-check collections.
            FileFacade.CopyDirectory(pathSource, pathTarget, true, filesToIgnore, filesToCheckContent);
           
            Logger.Debug("[CopyLangDB] Exit end");
        }

        private void CopyPluginsXml()
        {
            Logger.Debug("[CopyPluginsXml] Enter");

            FileFacade.CopyFile(SidexisXgProgramPath, SidexisXgProgramPathSidexis4Subsystem, "plugins.xml");

            Logger.Debug("[CopyPluginsXml] Exit end");
        }

        private void CopySifileDBIni()
        {
            Logger.Debug("[CopySifileDBIni] Enter");

            string sifileDBIniTargetPath = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sifiledb.ini");

            // Existence is captured before the copy, because after the copy the target file would
            // always be present.
            bool targetExists = File.Exists(sifileDBIniTargetPath);

            string locationEntry = string.Empty;

            if (targetExists)
            {
                IniDocument iniDoc = new IniDocument();
                iniDoc.Load(sifileDBIniTargetPath);

                // Keeps the current ODBCSrc value from the Location section, defaulting to empty
                // when it is missing.
                locationEntry = ReadSingleValueWithDefault(iniDoc, "Location", "ODBCSrc", string.Empty);
            }

            // The copy brings in the program-path version; the saved ODBCSrc is restored
            // afterwards.
            FileFacade.CopyFile(SidexisXgProgramPath, SidexisXgProgramPathSidexis4Subsystem, "sifiledb.ini");

            if (targetExists)
            {
                IniDocument doc = new IniDocument();
                doc.Load(sifileDBIniTargetPath);
                // If the old file had no ODBCSrc, an empty value is written into the copied file.
                doc.WriteSingleValue("Location", "ODBCSrc", locationEntry);
                doc.Store(sifileDBIniTargetPath);
            }

            Logger.Debug("[CopySifileDBIni] Exit end");
        }

        private void CopySidexisIni()
        {
            Logger.Debug("[CopySidexisIni] Enter");

            // A plain copy with no value preservation, unlike CopySifileDBIni.
            FileFacade.CopyFile(SidexisXgProgramPath, SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");

            Logger.Debug("[CopySidexisIni] Exit end");
        }
    }
}
