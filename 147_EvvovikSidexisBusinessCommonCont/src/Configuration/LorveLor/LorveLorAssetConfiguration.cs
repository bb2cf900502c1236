/*
 * Reads three static values (UserId, ClientSecret, PublicKey) once, in the static constructor,
 * from the LorveLorAssetConfiguration section of the executable's configuration file. A protected
 * section is unprotected and its raw XML is parsed for add elements. An unprotected section is
 * read as a NameValueCollection instead. A missing section throws, which surfaces as a
 * TypeInitializationException on the first access to any property.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Security.Cryptography;
using System.Xml;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.LorveLor
{
    public class LorveLorAssetConfiguration
    {
        private static string _userId;
        private static string _clientSecret;
        private static string _publicKey;

        static LorveLorAssetConfiguration()
        {
            var section = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("LorveLorAssetConfiguration");
            // A missing section throws here, whereas SidexisAssetConfiguration returns and leaves
            // its values null.
            if (section == null)
            {
                throw new InvalidOperationException(string.Format("The {0} section is not found in the configuration file.", "LorveLorAssetConfiguration"));
            }

            if (section.SectionInformation.IsProtected)
            {
                // After unprotecting, the section's raw XML is parsed directly instead of being
                // read through GetSection.
                section.SectionInformation.UnprotectSection();
                var xml = section.SectionInformation.GetRawXml();
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xml); // Load only the configuration section the above is not sufficient

                // The XPath matches only add elements that have both key and value attributes, so
                // the attribute lookups below never return null. Unknown keys are ignored, and a
                // repeated key keeps its last value.
                foreach (XmlNode node in xmlDocument.SelectNodes("/LorveLorAssetConfiguration/add[@key][@value]"))
                {
                    var attribute1 = node.Attributes["key"];
                    var attribute2 = node.Attributes["value"];
                    switch (attribute1.Value)
                    {
                        case "UserId":
                            _userId = attribute2.Value;
                            break;
                        case "ClientSecret":
                            _clientSecret = attribute2.Value;
                            break;
                        case "PublicKey":
                            _publicKey = attribute2.Value;
                            break;
                    }
                }
            }
            else
            {
                // If the section is not a NameValueCollection, the as-cast yields null and the
                // same exception is thrown.
                var settings = ConfigurationManager.GetSection("LorveLorAssetConfiguration") as NameValueCollection;
                if (settings == null)
                {
                    throw new InvalidOperationException(string.Format("The {0} section is not found in the configuration file.", "LorveLorAssetConfiguration"));
                }
                // Get returns null for a key absent from the section, so any of the three
                // properties may be null.
                _userId = settings.Get("UserId");
                _clientSecret = settings.Get("ClientSecret");
                _publicKey = settings.Get("PublicKey");
            }
        }

        public static string UserId => _userId;
        public static string ClientSecret => _clientSecret;
        public static string PublicKey => _publicKey;
    }
}
