/*
 * Helpers for settings providers: one picks the sibling folder with the nearest lower version name
 * to upgrade from, and the others test a SettingsProperty for an attribute type. The scope and
 * roaming checks all delegate to AttributeExists, which matches exact runtime types only, so a
 * subclass of the wanted attribute is not counted.
 */
namespace Evvovik.Quatato.Utilities.Settings
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.IO;

    public abstract class SettingsPropertyUtil
    {
        /// <summary>
        /// The sibling of a settings folder whose version name is the highest below the folder's own, or null when there
        /// is none (also when the parent folder does not exist yet). Both settings providers upgrade from it.
        /// </summary>
        public static DirectoryInfo GetPreviousVersionDirectory(string directoryPath)
        {
            DirectoryInfo parentDirectory = new DirectoryInfo(directoryPath).Parent;
            if (parentDirectory == null || !parentDirectory.Exists)
            {
                return null;
            }
            // When the folder name does not parse as a version, currentVersion stays null and
            // every versioned sibling qualifies, so the highest one wins; for folder 1.2 with
            // siblings 1.0, 1.1 and 2.0 the result is 1.1.
            Version currentVersion;
            Version.TryParse(Path.GetFileName(directoryPath), out currentVersion);
            Version previousVersion = null;
            DirectoryInfo previousDirectory = null;
            foreach (DirectoryInfo directory in parentDirectory.GetDirectories())
            {
                Version version;
                // The strict less-than already drops a sibling with an equal version; the FullName
                // check matters when the folder's own name is not a version.
                if (Version.TryParse(directory.Name, out version) && !directory.FullName.Equals(directoryPath) && (currentVersion == null || version < currentVersion) && (previousVersion == null || version > previousVersion))
                {
                    previousDirectory = directory;
                    previousVersion = version;
                }
            }
            return previousDirectory;
        }

        public static bool AttributeExists(SettingsProperty property, Type type)
        {
            // Disposed in the finally block when the enumerator implements IDisposable, as a
            // foreach loop would do.
            IDictionaryEnumerator attributeEnumerator = property.Attributes.GetEnumerator();
            try
            {
                while (attributeEnumerator.MoveNext())
                {
                    DictionaryEntry entry = (DictionaryEntry) attributeEnumerator.Current;
                    // Each dictionary value must be an Attribute or the cast throws
                    // InvalidCastException.
                    if (((Attribute) entry.Value).GetType() == type)
                    {
                        return true;
                    }
                }
            }
            finally
            {
                IDisposable disposable = attributeEnumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return false;
        }

        public static bool IsApplicationScopeSettings(SettingsProperty property)
        {
            return AttributeExists(property, typeof(ApplicationScopedSettingAttribute));
        }

        public static bool IsRoamingSettings(SettingsProperty property)
        {
            // True for any SettingsManageabilityAttribute, whichever manageability value it
            // carries.
            return AttributeExists(property, typeof(SettingsManageabilityAttribute));
        }

        public static bool IsUserScopeSettings(SettingsProperty property)
        {
            return AttributeExists(property, typeof(UserScopedSettingAttribute));
        }
    }
}
