/*
 * Reads and writes string settings in an XML file laid out like a .NET user.config: a
 * configuration root, a configSections declaration, and a userSettings element that holds one
 * named child whose setting elements each carry a name attribute and a value child. Load caches
 * the document and the chain of elements (root, userSettings, named section) in fields, each null
 * when the level above it is missing. Getters read through those cached fields, while
 * SetSettingValue and Save build any missing levels on demand through the Create methods, which
 * fill the same fields. Load must run first so the file path and section name are set, and changes
 * stay in memory until Save writes the whole document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Evvovik.Quatato.Utilities.Settings
{
    /// <summary>
    /// Access to the UserSettings used for configuration
    /// Dependes on .NET Framework 4.5 for usage of Linq to XML.
    /// 
    /// Replacement for access on system settings used in Classic OS
    /// Generally all settings are saved 'as is'
    /// </summary>
    public class ConfigurationUserSettingsManager
    {
        /// <summary>
        /// Set only by Load; Save throws while it is null.
        /// </summary>
        private string configFilePath;
        /// <summary>
        /// Both the document and its root stay null after Load when the file does not exist, until
        /// a Create method builds them.
        /// </summary>
        private XDocument doc;
        private XElement root;
        /// <summary>
        /// Every read and write of an individual setting goes through this element; null means no
        /// setting can exist yet.
        /// </summary>
        private XElement specialSettingsElement;
        /// <summary>
        /// eg. Evvovik.Quatato.System.Handpiece.Properties.Settings
        /// </summary>
        private string specialSettingsName;
        /// <summary>
        /// Holds the first userSettings element found anywhere below the root, or the one built by
        /// CreateUserSettingsElement.
        /// </summary>
        private XElement userSettingsElement;

        public IList<string> GetAllSettingNames()
        {
            if (this.specialSettingsElement == null)
            {
                return new List<string>();
            }

            // The explicit string cast gives null for a missing name attribute, so such a setting
            // yields a null entry in the list.
            return this.specialSettingsElement.Elements("setting").Select(settingElement => (string)settingElement.Attribute("name")).ToList();
        }

        public string GetSettingValue(string settingName)
        {
            if (this.specialSettingsElement == null)
                return null;

            XElement settingElement = this.GetSettingElement(settingName);
            if (settingElement == null)
                return null;

            // Returns the value child's text exactly as stored, with no type conversion.
            return settingElement.Element("value").Value;
        }
        public void Load(string configFilePath, string specialSettingsName)
        {
            this.configFilePath = configFilePath;
            this.specialSettingsName = specialSettingsName;

            // A missing file is not an error: the fields stay null and Save later builds a fresh
            // document. Calling Load again replaces all cached state, discarding unsaved changes.
            this.doc = File.Exists(configFilePath) ? XDocument.Load(configFilePath) : null;
            this.root = this.doc == null ? null : this.doc.Root;
            // Each level is looked up only when its parent exists, so a file without userSettings
            // leaves both this field and the named section null.
            this.userSettingsElement = this.root == null ? null : this.GetUserSettingsElement();
            this.specialSettingsElement = this.userSettingsElement == null ? null : this.GetSpecialSettingsElement(this.specialSettingsName);
        }

        /// <summary>
        /// Saves the UserSettings to the specified config file.
        /// If file does not exist it will be created.
        /// </summary>
        public void Save()
        {
            if (this.configFilePath == null)
                throw new ArgumentNullException("no config file path be defined");

            // With no document yet, building the named section also builds root, userSettings and
            // configSections, so a new file is saved with that empty skeleton.
            if (this.doc == null)
            {
                this.CreateSpecialSettingsElement();
            }

            string filePath = Path.GetDirectoryName(this.configFilePath);
            // A bare file name gives an empty directory part, which is skipped so the file goes to
            // the current directory.
            if (!string.IsNullOrEmpty(filePath) && !Directory.Exists(filePath))
                Directory.CreateDirectory(filePath);

            if (!File.Exists(configFilePath))
                File.Create(this.configFilePath).Close();

            // Overwrites the whole file with the in-memory document.
            this.doc.Save(this.configFilePath);
        }

        public void SetSettingValue(string settingName, string value)
        {
            var settingElement = GetSettingElement(settingName);
            // A null value deletes the setting instead of storing an empty one; deleting a missing
            // setting does nothing.
            if (value == null)
            {
                if (settingElement != null)
                    settingElement.Remove();
                return;
            }

            if (settingElement != null)
            {
                // SetElementValue replaces the value child's content, adding the child if absent,
                // while the name and serializeAs attributes stay unchanged.
                settingElement.SetElementValue("value", value);
                return;
            }

            // Only names not yet present reach this call, which may build the whole element chain
            // when nothing exists yet.
            CreateSettingElement(settingName, value);
        }

        private XElement CreateConfigRootElement()
        {
            // Reuses an existing root, so a second call does not create another configuration
            // element.
            if (this.root == null)
            {
                this.root = new XElement("configuration");
            }

            if (this.doc == null)
            {
                this.doc = CreateDocument();
            }

            return this.root;
        }

        private XDocument CreateDocument()
        {
            if (this.root != null)
            {
                // Wraps the current root; when root is null the doc field is returned as it was.
                this.doc = new XDocument(this.root);
            }

            return this.doc;
        }

        private XElement CreateSectionGroupElement()
        {
            var sectionGroup = new XElement("sectionGroup");
            sectionGroup.Add(new XAttribute("name", "userSettings"));
            // The name userSettings must match the element built in CreateUserSettingsElement and
            // the group searched by GetSectionGroupElements.
            sectionGroup.Add(new XAttribute("type", "System.Configuration.UserSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));

            return sectionGroup;
        }

        private XElement CreateSettingElement(string settingName, string value)
        {
            var settingElement = new XElement("setting");
            settingElement.Add(new XAttribute("name", settingName));
            settingElement.Add(new XAttribute("serializeAs", "String"));
            // For example, name Color and value Red give a setting element with name Color,
            // serializeAs String and a value child containing Red.
            settingElement.SetElementValue("value", value);

            if (this.specialSettingsElement == null)
            {
                this.specialSettingsElement = this.CreateSpecialSettingsElement();
            }

            // Appended last, so new settings follow existing ones in file order.
            this.specialSettingsElement.Add(settingElement);

            return settingElement;
        }

        private XElement CreateSpecialSettingSection(string specialSettingsName)
        {
            var specialSettingSection = new XElement("section");
            specialSettingSection.Add(new XAttribute("name", specialSettingsName));
            specialSettingSection.Add(new XAttribute("type", "System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"));
            specialSettingSection.Add(new XAttribute("allowExeDefinition", "MachineToLocalUser"));
            specialSettingSection.Add(new XAttribute("requirePermission", "false"));

            return specialSettingSection;
        }

        private XElement CreateSpecialSettingsElement()
        {
            if (this.userSettingsElement == null)
            {
                this.userSettingsElement = this.CreateUserSettingsElement();
            }

            // The section is declared in configSections before its element is added, so the saved
            // file declares every section it contains.
            this.RegisterSpecialUserSettingsSection(this.specialSettingsName);
            // The element name is the settings name itself, for example
            // Evvovik.Quatato.System.Handpiece.Properties.Settings, so that name must be a valid XML
            // name or XElement throws.
            this.specialSettingsElement = new XElement(specialSettingsName);
            this.userSettingsElement.Add(specialSettingsElement);

            return this.specialSettingsElement;
        }

        private XElement CreateUserSettingsElement()
        {
            // Always creates a new element; it is called only while the userSettings field is
            // null.
            this.userSettingsElement = new XElement("userSettings");
            if (this.root == null)
            {
                this.root = this.CreateConfigRootElement();
            }

            // Added after any existing children of the root, which is why configSections is later
            // inserted with AddFirst.
            this.root.Add(userSettingsElement);
            
            return this.userSettingsElement;
        }

        private IEnumerable<XElement> GetConfigSectionElements()
        {
            var configSectionElements = this.root.Elements("configSections").Select(configSectionsElement => configSectionsElement);
            if (configSectionElements.Count() == 0)
            {
                // Create new element for config sections.
                XElement newConfigSectionsElement = new XElement("configSections");
                // AddFirst keeps configSections as the root's first child, ahead of userSettings,
                // the position the .NET configuration system expects.
                this.root.AddFirst(newConfigSectionsElement);
                // Queried again so the returned sequence includes the element just added.
                configSectionElements = this.root.Elements("configSections").Select(configSectionsElement => configSectionsElement);
            }

            return configSectionElements;
        }

        private List<XElement> GetSectionGroupElements(IEnumerable<XElement> configSectionsElements)
        {
            var sectionGroupElements = new List<XElement>();
            foreach (var configSectionsElement in configSectionsElements)
            {
                // Only groups whose name attribute is userSettings count; other section groups are
                // ignored.
                var sectionGroupsElements = configSectionsElement.Elements("sectionGroup").Where(sectionGroupElement => sectionGroupElement.Attribute("name") != null && (string)sectionGroupElement.Attribute("name") == "userSettings");
                // Add existing section groups to shared list.
                sectionGroupElements.AddRange(sectionGroupsElements.ToList());
            }

            return sectionGroupElements;
        }

        private XElement GetSettingElement(string settingName)
        {
            if (this.specialSettingsElement == null)
            {
                return null;
            }

            var settingElements =
                this.specialSettingsElement.Elements("setting").Where(settingElement => (string)settingElement.Attribute("name") == settingName);

            if (settingElements.Count() == 0)
            {
                return null;
            }

            // With duplicate names the first match in document order wins, for reads, updates and
            // removal alike.
            return settingElements.First();
        }

        /// <param name="specialSettingsName">eg. Evvovik.Quatato.System.Handpiece.Properties.Settings</param>
        private XElement GetSpecialSettingsElement(string specialSettingsName)
        {
            if (this.userSettingsElement == null)
                return null;

            // Descendants searches at any depth, not only direct children, and the first match in
            // document order is used.
            var specialSettingsElements = this.userSettingsElement.Descendants(specialSettingsName).Select(specialSettinElement => specialSettinElement);
            if (specialSettingsElements.Count() != 0)
            {
                return specialSettingsElements.First();
            }

            return null;
        }

        private XElement GetSpecialSettingsSection(IEnumerable<XElement> sectionGroupElements, string specialSettingsName)
        {
            foreach (var sectionGroupElement in sectionGroupElements)
            {
                var specialSettingsSectionElements = sectionGroupElement.Elements("section").Where(sectionElement => sectionElement.Attribute("name") != null && (string)sectionElement.Attribute("name") == specialSettingsName);
                if (specialSettingsSectionElements.Count() != 0)
                {
                    return specialSettingsSectionElements.First();
                }
            }

            return null;
        }

        private XElement GetUserSettingsElement()
        {
            // Searches at any depth below the root, so a userSettings element nested inside
            // another element is also found.
            var userSettingsElements = this.root.Descendants("userSettings").Select(userSettingsElement => userSettingsElement);
            if (userSettingsElements.Count() != 0)
            {
                return userSettingsElements.First();
            }

            return null;
        }

        private void RegisterSpecialUserSettingsSection(string specailSettingsName)
        {
            // A null or empty name registers nothing, yet CreateSpecialSettingsElement still goes
            // on to create an element with that name.
            if (string.IsNullOrEmpty(specailSettingsName))
            {
                return;
            }

            var configSectionsElements = this.GetConfigSectionElements();
            var sectionGroupElements = this.GetSectionGroupElements(configSectionsElements);

            // create new section group element, if necessary.
            if (sectionGroupElements.Count == 0)
            {
                // GetConfigSectionElements adds a configSections element when none exists, so
                // First has at least one element to return.
                var firstConfigSectionsElement = configSectionsElements.First();
                var sectionGroupElement = this.CreateSectionGroupElement();
                firstConfigSectionsElement.Add(sectionGroupElement);
                sectionGroupElements.Add(sectionGroupElement);

                // register special user settings section
                var specialSettingsSection = this.CreateSpecialSettingSection(specailSettingsName);
                // On a new file this yields configSections holding one userSettings sectionGroup
                // that holds one section named after the settings name.
                sectionGroupElements.First().Add(specialSettingsSection);

                return;
            }

            // Searches all userSettings groups; when a match exists nothing is added, so repeated
            // registration does not duplicate sections.
            var specialSettingsSectionElement = this.GetSpecialSettingsSection(sectionGroupElements, specailSettingsName);
            // add special user settings section
            if (specialSettingsSectionElement == null)
            {
                specialSettingsSectionElement = this.CreateSpecialSettingSection(specailSettingsName);
                // A missing section is placed in the first userSettings group.
                sectionGroupElements.First().Add(specialSettingsSectionElement);
            }
        }
    }
}
