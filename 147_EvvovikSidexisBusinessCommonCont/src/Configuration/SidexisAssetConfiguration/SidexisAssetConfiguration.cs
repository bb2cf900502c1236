/*
 * Reads UserId and AccessToken once, in the static constructor, from the SidexisAssetConfiguration
 * section of the executable's configuration file. It follows the same protected-XML and
 * NameValueCollection paths as LorveLorAssetConfiguration. Unlike that type, it never throws when
 * the section is missing: it returns early and both properties stay null.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Security.Cryptography;
using System.Xml;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.SidexisAssetConfiguration
{
    public class SidexisAssetConfiguration
    {
        private static string _userId;
        private static string _accessToken;

        static SidexisAssetConfiguration()
        {
            var section = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("SidexisAssetConfiguration");
            if (section == null)
            {
                // Returning here leaves both fields null, so readers of UserId and AccessToken
                // must handle null.
                return;
            }

            if (section.SectionInformation.IsProtected)
            {
                section.SectionInformation.UnprotectSection();
                var xml = section.SectionInformation.GetRawXml();
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xml); // Load only the configuration section the above is not sufficient

                // Only add elements with both attributes are matched; other keys are ignored, and
                // a repeated key keeps its last value.
                foreach (XmlNode node in xmlDocument.SelectNodes("/SidexisAssetConfiguration/add[@key][@value]"))
                {
                    var attribute1 = node.Attributes["key"];
                    var attribute2 = node.Attributes["value"];
                    switch (attribute1.Value)
                    {
                        case "UserId":
                            _userId = attribute2.Value;
                            break;
                        case "AccessToken":
                            _accessToken = attribute2.Value;
                            break;
                    }
                }
            }
            else
            {
                var settings = ConfigurationManager.GetSection("SidexisAssetConfiguration") as NameValueCollection;
                // The null-conditional calls leave a field null when the cast fails or the key is
                // absent, instead of throwing.
                _userId = settings?.Get("UserId");
                _accessToken = settings?.Get("AccessToken");
            }
        }

        public static string UserId => _userId;
        public static string AccessToken => _accessToken;
    }
}
