/*
 * Post-processes two installed configuration files, ngmgm.xml and ngpiman.ini, both located
 * through the SidexisXgProgramPathSidexis4Subsystem path. CustomizeNGMGMXml first repairs the raw
 * text of ngmgm.xml, then loads it as XML and passes the same in-memory document to four item
 * customizers. Each customizer returns whether it changed something, and the file is saved once,
 * only if at least one reports a change. CustomizeNGPIManIni sets four values in the SIDEXISNG
 * section of the ini file and saves it. Both entry methods turn any failure into an
 * InvalidOperationException, with the original as inner exception.
 */
using ConfigMigration.Contracts;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Documents;

namespace ConfigMigration
{
    public partial class ConfigMigration : IConfigMigration
    {
        /// <summary>
        /// Returns true when any entry of BlacklistProvider.Programs occurs anywhere inside the
        /// command line, comparing both sides upper-cased so case is ignored. For example,
        /// "C:\Apps\Tool.EXE -x" matches the entry "tool.exe". An empty blacklist gives false, and
        /// a null argument throws at ToUpper.
        /// </summary>
        private bool ItemIsInProgramBlacklist(string cmdLineValue)
        {
            var item = cmdLineValue.ToUpper();
            foreach (var blacklistItem in BlacklistProvider.Programs)
            {
                if (item.Contains(blacklistItem.ToUpper()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Customizes the ngmgm.xml file by adding or modifying some items after SW installation
        /// </summary>
        private void CustomizeNGMGMXml()
        {
            var xmlDocument = default(XmlDocument);
            try
            {
                Logger.Debug("[CustomizeNGMGMXml] Enter");

                // Resolves to <subsystem path>\Media\1031\ngmgm.xml; the trailing separator in the
                // middle part does not produce a doubled backslash in Path.Combine.
                var filePathNGMGMXml = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "Media\\1031\\", "ngmgm.xml");

                if (File.Exists(filePathNGMGMXml))
                {
                    // The text repair rewrites the file on disk before Load, so the document is
                    // parsed from the corrected content.
                    FixInvalidCharacterInNGMGMXml(filePathNGMGMXml);
                    xmlDocument = new XmlDocument();
                    xmlDocument.Load(filePathNGMGMXml);

                    // The single | operator evaluates all four customizers even after one has
                    // returned true; with || a change to SiXABCon would skip the remaining items.
                    // If any customizer throws, the ones after it do not run and nothing is saved,
                    // including edits already made in memory.
                    if (CustomizeNGMGMItem("SiXABCon", new [] {"-Restart=1", "-Admin=1"}, xmlDocument, filePathNGMGMXml) |
                        CustomizeNGMGMItem("NGAutoUpdate", new [] {"-Restart=1"}, xmlDocument, filePathNGMGMXml) |
                        CustomizeNGMGMItemAstra(xmlDocument, filePathNGMGMXml) |
                        CustomizeNGMGMItemSiConst(xmlDocument, filePathNGMGMXml))
                    {
                        xmlDocument.Save(filePathNGMGMXml);
                    }
                }
                else
                {
                    // This is thrown inside the try block, so callers receive it wrapped in the
                    // InvalidOperationException below.
                    throw new FileNotFoundException($"[CustomizeNGMGMXml] The ngmgm.xml '{filePathNGMGMXml}' could not be found. Customization will not be performed.");
                }

            }
            catch (Exception ex)
            {
                // Missing files, XML parse errors, exceptions from the ASTRA customizer and save
                // failures all leave as this exception, and the exit log below is then not
                // written.
                throw new InvalidOperationException("[CustomizeNGMGMXml] An exception was caught during migration task!", ex);
            }
            Logger.Debug("[CustomizeNGMGMXml] Exit end");
        }

        /// <summary>
        /// Modifies items in ngmgm.xml
        /// </summary>
        /// <param name="itemId">ID of menu item</param>
        /// <param name="additionalParameters">parameters to add</param>
        /// <param name="ngmgmXml">The loaded xml to modify</param>
        /// <param name="filePathNGMGMXml">Path to given ngmgm.xml file</param>
        /// <returns>Returns true or false depending on succeded write.</returns>
        private bool CustomizeNGMGMItem(string itemId, string[] additionalParameters, XmlDocument ngmgmXml, string filePathNGMGMXml)
        {
            var retVal = false;
            // The item ID is pasted into an XPath string literal, so it must not contain an
            // apostrophe; the callers pass fixed IDs.
            var xmlNodeGmgm = ngmgmXml.SelectSingleNode("/ITEMS/ITEM[ID='" + itemId + "']");
            if (xmlNodeGmgm != null)
            {
                var xmlCmdLineNode = xmlNodeGmgm.SelectSingleNode("CMDLINE");
                if (xmlCmdLineNode != null)
                {
                    foreach (var parameter in additionalParameters)
                    {
                        // Each parameter is checked and appended on its own with a
                        // case-insensitive substring search. With CMDLINE "SiXABCon.exe
                        // -restart=1", "-Restart=1" is found and skipped, while "-Admin=1" is
                        // appended, giving "SiXABCon.exe -restart=1 -Admin=1" and a result of
                        // true. A second run finds both and returns false. Text such as
                        // "-Restart=10" also counts as containing "-Restart=1".
                        if (xmlCmdLineNode.InnerText.IndexOf(parameter, StringComparison.CurrentCultureIgnoreCase) < 0)
                        {
                            Logger.Info($"[CustomizeNGMGMItem] Item '{itemId}' was found and will be modified now.");
                            xmlCmdLineNode.InnerText = $"{xmlCmdLineNode.InnerText} {parameter}";
                            retVal = true;
                        }
                    }

                }
                else
                {
                    // A missing CMDLINE or item only logs a warning and returns false, so the
                    // other customizations still run.
                    Logger.Warn($"$[CustomizeNGMGMItem] The item '{itemId}' in file '{filePathNGMGMXml}' doesn\'t have the proper format. Customization of '{itemId}' will not be performed.");
                }
            }
            else
            {
                Logger.Warn($"[CustomizeNGMGMItem] The item '{itemId}' in file '{filePathNGMGMXml}' couldn\'t be found. Customization of '{itemId}' will not be performed.");
            }
            return retVal;
        }

        /// <summary>
        /// Modifies item 'ASTRA' in ngmgm.xml
        /// </summary>
        /// <param name="ngmgmXml">The loaded xml to modify</param>
        /// <param name="filePathNGMGMXml">Path to given ngmgm.xml file</param>
        /// <returns>Returns true or false depending on succeded write.</returns>
        private bool CustomizeNGMGMItemAstra(XmlDocument ngmgmXml, string filePathNGMGMXml)
        {

            var retVal = false;
            var xmlNodeAstra = ngmgmXml.SelectSingleNode("/ITEMS/ITEM[ID='ASTRA']");

            if (xmlNodeAstra != null)
            {
                Logger.Info("[CustomizeNGMGMItemAstra] Item 'ASTRA' was found and will be modified now.");
                var xmlCmdLineNode = xmlNodeAstra.SelectSingleNode("CMDLINE");

                if (xmlCmdLineNode != null)
                {
                    // Every "-config" is removed and trailing spaces are trimmed, so
                    // "..\tools\app.exe -config" becomes "..\tools\app.exe", a path relative to
                    // the Media\1031 folder. Leading spaces are kept.
                    var zfilterArgs = xmlCmdLineNode.InnerText.Replace("-config", string.Empty).TrimEnd(' ');
                    var testPath1 = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "Media\\1031", zfilterArgs);
                    // If the program exists relative to the subsystem's Media\1031 folder, the
                    // entry is left unchanged and the result stays false.
                    if (File.Exists(testPath1))
                    {
                        Logger.Info($"[CustomizeNGMGMItemAstra] Test path 1 '{testPath1}' is valid and will be used.");
                    }
                    else
                    {
                        var testPath2 = Path.Combine(SidexisXgProgramPath, "Media\\1031", zfilterArgs);
                        if (File.Exists(testPath2))
                        {
                            // The command line is rewritten with the absolute path under
                            // SidexisXgProgramPath and " -config" appended again. Returning true
                            // makes the caller save the file.
                            xmlCmdLineNode.InnerText = testPath2 + " -config";
                            Logger.Info($"[CustomizeNGMGMItemAstra] Test path 2 '{testPath2}' is valid and will be used.");
                            retVal = true;
                        }
                        else
                        {
                            // Because this throws instead of returning false, a missing program
                            // aborts the whole ngmgm.xml customization without saving.
                            throw new FileNotFoundException("[CustomizeNGMGMItemAstra] ZFilter.exe couldn\'t be found in test path 1 + 2. Customization of \'ASTRA\' will not be performed.");
                        }
                    }
                }
                else
                {
                    // Unlike CustomizeNGMGMItem, a missing CMDLINE here is treated as an error and
                    // aborts the caller.
                    throw new InvalidOperationException($"[CustomizeNGMGMItemAstra] The item 'ASTRA' in file '{filePathNGMGMXml}' doesn\'t have the proper format. Customization of 'ASTRA' will not be performed.");
                }

            }
            else
            {
                // A missing ASTRA item is not an error; the method returns false and customization
                // continues.
                Logger.Info($"[CustomizeNGMGMItemAstra] The item 'ASTRA' in file '{filePathNGMGMXml}' couldn\'t be found.");
            }
            return retVal;
        }

        /// <summary>
        /// Adds or modifies item 'ConstancyTest' in ngmgm.xml
        /// </summary>
        /// <param name="ngmgmXml">The loaded xml to modify</param>
        /// <param name="filePathNGMGMXml">Path to given ngmgm.xml file</param>
        /// <returns>Returns true or false depending on succeded write.</returns>
        private bool CustomizeNGMGMItemSiConst(XmlDocument ngmgmXml, string filePathNGMGMXml)
        {
            const string itemId = "ConstancyTest";
            var retVal = false;
            // When the item is missing, it is built and added. When it exists, only its CMDLINE is
            // overwritten.
            var xmlNodeConstancyTest = ngmgmXml.SelectSingleNode($"/ITEMS/ITEM[ID='{itemId}']");

            if (xmlNodeConstancyTest == null)
            {
                Logger.Info($"[CustomizeNGMGMItemSiConst] The item '{itemId}' in file '{filePathNGMGMXml}' was not found and will be created now.");
                // The new item gets a category attribute and the children DISPLAYNAME, ID,
                // HELPTEXT, CMDLINE and ICON, in that order.
                var xmlElementItem = ngmgmXml.CreateElement("ITEM");
                var xmlAttributeCategory = ngmgmXml.CreateAttribute("category");
                xmlAttributeCategory.Value = "device";
                xmlElementItem.Attributes.Append(xmlAttributeCategory);

                var xmlElementDisplayName = ngmgmXml.CreateElement("DISPLAYNAME");
                xmlElementDisplayName.InnerText = "SiConst";
                xmlElementItem.AppendChild(xmlElementDisplayName);

                var xmlElementId = ngmgmXml.CreateElement("ID");
                xmlElementId.InnerText = itemId;
                xmlElementItem.AppendChild(xmlElementId);

                var xmlElementHelpText = ngmgmXml.CreateElement("HELPTEXT");
                xmlElementHelpText.InnerText = "Konstanzprüfung";
                xmlElementHelpText.SetAttribute("tattle_id", "1102");
                xmlElementHelpText.SetAttribute("tattle_module", "Sidexis");
                xmlElementItem.AppendChild(xmlElementHelpText);

                var xmlElementCommandLine = ngmgmXml.CreateElement("CMDLINE");
                xmlElementCommandLine.InnerText = "..\\..\\SiConst\\SIDEXIS.exe -restart=1";
                xmlElementItem.AppendChild(xmlElementCommandLine);

                var xmlElementIcon = ngmgmXml.CreateElement("ICON");
                xmlElementIcon.InnerText = "SIDEXIS.png";
                xmlElementItem.AppendChild(xmlElementIcon);

                // The item is appended as the last child of the root ITEMS element. If the root
                // has another name, SelectSingleNode returns null and the resulting exception is
                // wrapped by CustomizeNGMGMXml.
                ngmgmXml.SelectSingleNode("/ITEMS").AppendChild(xmlElementItem);

                retVal = true;
            }
            else
            {
                var xmlCmdLineNode = xmlNodeConstancyTest.SelectSingleNode("CMDLINE");
                if (xmlCmdLineNode != null)
                {
                    // The command line is overwritten without comparing it to the old value, so
                    // the result is true and the file is saved on every run where this item has a
                    // CMDLINE.
                    xmlCmdLineNode.InnerText = "..\\..\\SiConst\\SIDEXIS.exe -restart=1";
                    retVal = true;
                }
                // This message is also logged when CMDLINE is missing and nothing was changed.
                Logger.Info($"[CustomizeNGMGMItemSiConst] The item 'ConstancyTest' in file '{filePathNGMGMXml}' was found and modified.");
            }
            return retVal;
        }

        /// <summary>
        /// Modify the ngmgm.xml. Sometimes there are invalid characters you need to replace.
        /// </summary>
        private void FixInvalidCharacterInNGMGMXml(string filePathNGMGMXml)
        {
            var text = string.Empty;
            const string invalidItem = "?xml:stylesheet";
            const string validItem = "?xml-stylesheet";
            var encoding = default(Encoding);
            // The final true lets a byte order mark in the file override the given fallback code
            // page when the file is decoded.
            using (var reader = new StreamReader(filePathNGMGMXml, Encoding.GetEncoding(28591), true))
            {
                text = reader.ReadToEnd();
                // CurrentEncoding is read only after ReadToEnd, because encoding detection from a
                // byte order mark happens during reading. The captured value is then reused for
                // writing.
                encoding = reader.CurrentEncoding;
            }

            // Contains is an ordinal, case-sensitive search. When the text is absent, the file is
            // neither opened for writing nor changed.
            if (text.Contains(invalidItem))
            {
                // The StreamWriter uses the encoding the file was read with and rewrites the whole
                // file. Every occurrence is replaced, not just the declaration.
                using (var writer = new StreamWriter(filePathNGMGMXml, false, encoding))
                {
                    var completedText = text.Replace(invalidItem, validItem);
                    writer.Write(completedText);
                    Logger.Info($"[FixInvalidCharacterInNGMGMXml] Found and replaced invalid character. Saving modified file '{filePathNGMGMXml}'");
                }
            }
        }

        /// <summary>
        /// Customizes the ngpiman.ini file by adding or modifying some items after SW installation
        /// </summary>
        private void CustomizeNGPIManIni()
        {
            try
            {
                Logger.Debug("[CustomizeNGPIManIni] Enter");

                var filePathNGPIManIni = default(string);
                // The ini file sits directly in the subsystem folder, not under Media\1031 like
                // ngmgm.xml.
                filePathNGPIManIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "ngpiman.ini");

                if (File.Exists(filePathNGPIManIni))
                {
                    var iniFile = new IniDocument();
                    const string sidexisngUserImagesSmallKey = "UserImagesSmall";
                    // Three of the four values are absolute paths built from the subsystem folder.
                    // Refreshed is the fixed string "0".
                    var sidexisngUserImagesSmallValue = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "UserImagesSmall.bmp");
                    const string sidexisngUserImagesLargeKey = "UserImagesLarge";
                    var sidexisngUserImagesLargeValue = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "UserImages.bmp");
                    const string sidexisngPlugInXmlKey = "Datafile";
                    var sidexisngPlugInXmlValue = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "plugins.xml");
                    const string sidexisngRefreshedKey = "Refreshed";
                    const string sidexisngRefreshedValue = "0";

                    // The file is loaded, the four SIDEXISNG keys are written, and the result is
                    // saved back to the same path in that order, so the values are written into
                    // the loaded content.
                    iniFile.LoadFromFile(filePathNGPIManIni);

                    iniFile.WriteSingleValue("SIDEXISNG", sidexisngUserImagesSmallKey, sidexisngUserImagesSmallValue);
                    iniFile.WriteSingleValue("SIDEXISNG", sidexisngUserImagesLargeKey, sidexisngUserImagesLargeValue);
                    iniFile.WriteSingleValue("SIDEXISNG", sidexisngPlugInXmlKey, sidexisngPlugInXmlValue);
                    iniFile.WriteSingleValue("SIDEXISNG", sidexisngRefreshedKey, sidexisngRefreshedValue);

                    iniFile.SaveToFile(filePathNGPIManIni);

                    Logger.Info($"[CustomizeNGPIManIni] The following values were set in '{filePathNGPIManIni}':");
                    Logger.Info($"[CustomizeNGPIManIni] [SIDEXISNG] '{sidexisngUserImagesSmallKey}' = '{sidexisngUserImagesSmallValue}'");
                    Logger.Info($"[CustomizeNGPIManIni] [SIDEXISNG] '{sidexisngUserImagesLargeKey}' = '{sidexisngUserImagesLargeValue}'");
                    Logger.Info($"[CustomizeNGPIManIni] [SIDEXISNG] '{sidexisngPlugInXmlKey}'        = '{sidexisngPlugInXmlValue}'");
                    Logger.Info($"[CustomizeNGPIManIni] [SIDEXISNG] '{sidexisngRefreshedKey}'       = '{sidexisngRefreshedValue}'");
                }
                else
                {
                    // Thrown inside the try block and wrapped below, so a missing ini file
                    // surfaces as an InvalidOperationException with this as its inner exception.
                    throw new FileNotFoundException($"[CustomizeNGPIManIni] Ngpiman.ini '{filePathNGPIManIni}' could not be found. Customization will not be performed.");
                }
                // Reached only when the ini file was found and saved; any exception skips this
                // log.
                Logger.Debug("[CustomizeNGPIManIni] Exit end");
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("[CustomizeNGPIManIni] An exception was caught during migration task!", ex);
            }
        }
    }
}
