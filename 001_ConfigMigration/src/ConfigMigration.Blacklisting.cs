/*
 * Removes blacklisted plugin entries from three configuration files of a partial migration class.
 * Two of them, an XML plugin list and a menu-item XML, sit under the program subsystem path, and
 * the third, an INI plugin list, sits under PDataPath. The two plugin lists are filtered by
 * comparing each entry's GUID with BlacklistProvider.Guids, while menu items are filtered by
 * passing each command line to ItemIsInProgramBlacklist. Each method loads its file, removes
 * matching nodes or sections in memory, writes the whole file back and logs what was removed
 * through Logger. Any failure, including a missing file, is rethrown as an
 * InvalidOperationException that wraps the original exception.
 */
using ConfigMigration.Contracts;
using Microsoft.Win32;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Documents;
using VelnoLin.Tools.Extensions;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace ConfigMigration
{
    public partial class ConfigMigration : IConfigMigration
    {
        /// <summary>
        /// blacklistet unerwünschte Plugins in der plugins.xml
        /// </summary>
        private void BlacklistPluginsXml()
        {
            Logger.Debug("[BlacklistPluginsXml] Enter");
            // Everything up to the save runs inside this try, so a missing file, a malformed GUID
            // or an XML parse error ends the method before Save and leaves plugins.xml on disk
            // unchanged.
            try
            {
                // get path to plugins.xml
                var pluginsXmlPath = Path.Combine(SidexisXgProgramPathSidexis4Subsystem,
                    "plugins.xml");

                // This FileNotFoundException is caught below and wrapped, so despite the message
                // the caller gets an InvalidOperationException rather than a silent skip.
                if (!File.Exists(pluginsXmlPath))
                    throw new FileNotFoundException(
                        $"[BlacklistPluginsXml] The plugins.xml '{pluginsXmlPath}' could not be found. Blacklisting will not be performed.");

                // create new xml document to load plugins.xml
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(pluginsXmlPath);

                // get all plugin items
                var plugins = xmlDoc.SelectNodes("/plugins/plugin");

                // get plugins root node
                var xnPlugins = xmlDoc.SelectSingleNode("/plugins");

                // Only the root is checked; if it exists but has no plugin children, the loop does
                // nothing and the file is still saved.
                if (xnPlugins == null)
                    throw new InvalidOperationException(
                        "[BlacklistPluginsXml] An error occurred while reading the plugins.xml. Unable to locate necessary xml nodes.");

                // read plugins into memory and store information
                var pluginsGuidList = new System.Collections.Generic.List<Guid>();

                foreach (XmlNode plugin in plugins)
                {
                    // read entries from xml
                    var xnClsid = plugin.SelectSingleNode("clsid");

                    // Plugins without a clsid element are kept untouched.
                    if (xnClsid == null) continue;

                    // get plugin guid
                    var pluginGuidFromXml = Guid.Parse(xnClsid.InnerText.ToUpper());

                    // get blacklisted guids
                    var query = from blacklistedGuid in BlacklistProvider.Guids
                                where (blacklistedGuid == pluginGuidFromXml)
                                select blacklistedGuid;

                    // The query yields one element per blacklist entry equal to this GUID, so the
                    // body runs only for blacklisted plugins; for example, with a blacklist of {A,
                    // B} a plugin whose clsid is B is removed and logged once, and a plugin with C
                    // stays.
                    foreach (var blacklistedGuid in query)
                    {
                        xnPlugins.RemoveChild(plugin);
                        pluginsGuidList.Add(pluginGuidFromXml);
                        // A GUID listed twice in BlacklistProvider.Guids would match twice;
                        // breaking here stops a second RemoveChild on a node that is no longer a
                        // child, which XmlNode.RemoveChild rejects with an ArgumentException.
                        break;
                    }
                }

                // save xml file
                xmlDoc.Save(pluginsXmlPath);

                // set count
                var removedCount = pluginsGuidList.Count;

                // Save has already run whatever the count, so this branch only decides the log
                // output.
                if (removedCount > 0)
                {
                    Logger.Debug(
                        $"[BlacklistPluginsXml] The following '{removedCount}' plugins were removed:");

                    // log all removed plugins
                    foreach (var pluginGuid in pluginsGuidList)
                        Logger.Debug($"[BlacklistPluginsXml] '{pluginGuid}'");
                }
                else
                    Logger.Debug("[BlacklistPluginsXml] No plugins were removed.");
            }
            catch (Exception ex)
            {
                // The tagged message identifies the failing step, and the Exit log below is
                // reached only on success.
                throw new InvalidOperationException(
                    "[BlacklistPluginsXml] An exception was caught during migration task!", ex);
            }

            Logger.Debug("[BlacklistPluginsXml] Exit end");
        }

        /// <summary>
        /// blacklists plugins from plugins.ini when excecuting the migration process
        /// </summary>
        private void BlacklistPluginsIni()
        {
            Logger.Debug("[BlacklistPluginsIni] Enter");
            try
            {
                // get path to plugins.ini
                var pluginsIniPath = Path.Combine(PDataPath,
                    "plugins.ini");

                if (!File.Exists(pluginsIniPath))
                    throw new FileNotFoundException(
                        $"[BlacklistPluginsIni] The plugins.ini '{pluginsIniPath}' could not be found. Blacklisting will not be performed.");

                // create new ini document to load plugins.ini
                var iniDoc = new IniDocument();
                // Every section name is parsed as a GUID in the loop, so one section whose name is
                // not a GUID makes Guid.Parse throw and aborts the method before Save, leaving
                // plugins.ini unchanged.
                iniDoc.Load(pluginsIniPath);

                // create class list
                var sectionNamesList = new System.Collections.Generic.List<string>();

                // get all plugin items
                var plugins = iniDoc.GetSectionNames();

                // read plugins into memory and store information
                for (var pluginsIterator = 0; pluginsIterator < plugins.Length; pluginsIterator++)
                {
                    //get info from the ini
                    var sectionName = plugins[pluginsIterator];

                    // read plugins guid
                    var pluginGuid = Guid.Parse(sectionName);

                    // get blacklisted guids
                    var query = from blacklistedGuid in BlacklistProvider.Guids
                                where (blacklistedGuid == pluginGuid)
                                select blacklistedGuid;

                    // Same first-match pattern as for plugins.xml: the break keeps a duplicated
                    // blacklist GUID from removing and recording the same section twice.
                    foreach (var blacklistedGuid in query)
                    {
                        iniDoc.RemoveCompleteSection(sectionName);
                        sectionNamesList.Add(sectionName);
                        break;
                    }
                }

                // save ini file
                iniDoc.Save(pluginsIniPath);

                // set count
                var removedCount = sectionNamesList.Count;

                // Unlike the XML plugin method, nothing is logged when no section was removed.
                if (removedCount > 0)
                {
                    Logger.Debug(
                        $"[BlacklistPluginsIni] The following '{removedCount}' sections were removed:");

                    // log all removed sections
                    foreach (var sectionName in sectionNamesList)
                        Logger.Debug($"[BlacklistPluginsIni] '{sectionName}'");
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(
                    "[BlacklistPluginsIni] An exception was caught during migration task!", ex);
            }

            Logger.Debug("[BlacklistPluginsIni] Exit end");
        }

        /// <summary>
        /// Removes menu items whose command line ItemIsInProgramBlacklist accepts and writes
        /// ngmgm.xml back in place; failures are wrapped the same way as in the two plugin methods.
        /// </summary>
        private void BlacklistNGMGMXml()
        {
            Logger.Debug("[BlacklistNGMGMXml] Enter");
            try
            {
                // get path to ngmgm.xml
                var ngmgmXmlPath = Path.Combine(SidexisXgProgramPathSidexis4Subsystem,
                    "Media\\1031\\",
                    "ngmgm.xml");

                if (!File.Exists(ngmgmXmlPath))
                    throw new FileNotFoundException(
                        $"[BlacklistNGMGMXml] The ngmgm.xml '{ngmgmXmlPath}' could not be found. Blacklisting will not be performed.");

                // create new xml document to load ngmgm.xml
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(ngmgmXmlPath);

                // get all plugin items
                var plugins = xmlDoc.SelectNodes("/ITEMS/ITEM");

                // The ITEMS root is the parent passed to RemoveChild, which fits because the
                // /ITEMS/ITEM path selects only its direct children.
                var xnItems = xmlDoc.SelectSingleNode("/ITEMS");

                if (xnItems == null)
                    throw new InvalidOperationException(
                        "[BlacklistNGMGMXml] An error occurred while reading the ngmgm.xml. Unable to locate necessary xml nodes.");

                // read plugins into memory and store information
                var pluginsFileNameList = new System.Collections.Generic.List<string>();

                foreach (XmlNode plugin in plugins)
                {
                    var xnCmdLine = plugin.SelectSingleNode("CMDLINE");

                    // Items without a CMDLINE element are kept, and the full command-line text is
                    // what gets tested.
                    if (xnCmdLine == null) continue;

                    //get plugin file name from xml
                    if (!ItemIsInProgramBlacklist(xnCmdLine.InnerText)) continue;

                    // remember removed plugin file name
                    xnItems.RemoveChild(plugin);
                    // The command-line text is recorded for the log; with no inner loop, each item
                    // is tested and removed at most once.
                    pluginsFileNameList.Add(xnCmdLine.InnerText);
                }

                // save xml file
                xmlDoc.Save(ngmgmXmlPath);

                // set count
                var removedCount = pluginsFileNameList.Count;

                // As in the INI method, nothing is logged when no item matched.
                if (removedCount > 0)
                {
                    Logger.Debug(
                        $"[BlacklistNGMGMXml] The following '{removedCount}' items were removed:");

                    // log all removed items
                    foreach (var pluginFileName in pluginsFileNameList)
                        Logger.Debug($"[BlacklistNGMGMXml] '{pluginFileName}'");
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(
                    "[BlacklistNGMGMXml] An exception was caught during migration task!", ex);
            }

            Logger.Debug("[BlacklistNGMGMXml] Exit end");
        }
    }
}
