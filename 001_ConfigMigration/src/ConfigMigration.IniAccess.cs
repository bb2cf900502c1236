using VelnoLin.Tools.Documents;

namespace ConfigMigration
{
    public partial class ConfigMigration
    {
        /// <summary>
        /// The value of <paramref name="keyName"/> in <paramref name="sectionName"/>; throws when it is missing.
        /// </summary>
        private static string ReadIniSingleValue(IniDocument iniDocument, string sectionName, string keyName)
        {
            return iniDocument.ReadSingleValue(sectionName, keyName);
        }

        /// <summary>
        /// The "key=value" lines of <paramref name="sectionName"/>, one per line; throws when the section is missing.
        /// </summary>
        private static string ReadIniCompleteSection(IniDocument iniDocument, string sectionName)
        {
            return iniDocument.ReadCompleteSection(sectionName);
        }
    }
}
