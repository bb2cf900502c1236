/*
 * Looks up the first configuration section whose declared type name begins with the full name of
 * TSection, searching the executable's per-user configuration. Top-level sections are checked
 * first, then the sections of each section group in turn. The private helper does the matching and
 * clears its out value first, so the method returns null when nothing matches.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;

namespace VelnoLin.Fundamentals.Logging
{
    public class ConfigurationManagerHelper
    {
        public static TSection GetConfigSectionByType<TSection>() where TSection : ConfigurationSection
        {
            TSection section;
            // PerUserRoamingAndLocal loads the merged machine, application, roaming-user and
            // local-user configuration.
            var executableConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            if (TryGetConfigSection(executableConfig.Sections, out section)) return section;

            // Only groups directly under the root are searched, not nested groups, and the first
            // matching group wins.
            foreach (ConfigurationSectionGroup group in executableConfig.SectionGroups)
            {
                if (group == null) continue;

                if (TryGetConfigSection(group.Sections, out section))
                    break;
            }

            return section;

        }

        private static bool TryGetConfigSection<TSection>(NameObjectCollectionBase sectionCollection, out TSection configSection) where TSection : ConfigurationSection
        {
            // Cleared up front so the caller gets null when the collection is null or holds no
            // match.
            configSection = null;

            if (sectionCollection == null)
                return false;

            foreach (ConfigurationSection configurationSection in sectionCollection)
            {
                if (configurationSection == null ||
                    configurationSection.SectionInformation == null ||
                    !configurationSection.SectionInformation.Type.TrimStart().StartsWith(typeof(TSection).FullName))
                    continue;

                configSection = configurationSection as TSection;
                return true;
            }

            return configSection != null;
        }
    }
}
