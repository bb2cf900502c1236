using VelnoLin.Tools.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Evvovik.MediaStorage.Tools
{
    internal static class XmlDataExtensions
    {
        public static NgDevicePluginData ToNgDevicePluginDataObject(this string ngDevicePluginDataXml)
        {
            return new NgDevicePluginData(ngDevicePluginDataXml);
        }

        public static string TryGetDap(this string ngDoseValuesXml)
        {
            if (ngDoseValuesXml is null)
            {
                return null;
            }
            
            // Only DOSEVALUE elements directly under a DOSEVALUES root are searched, and the tag
            // attribute is compared with all whitespace removed and case ignored, so " 0018, 115e
            // " still matches.
            var elements = XDocumentUtil.SaveParse(ngDoseValuesXml).Elements("DOSEVALUES").Elements("DOSEVALUE").Where(xElement => xElement.HasAttributeWithCleanContent("tag", "0018,115E")).ToArray();
            
            // Zero matches or more than one match both give null, so a duplicated dose entry is
            // treated as unknown rather than picking one.
            if (elements.Length == 1)
            {
                return elements[0].Value;
            }

            return null;
        }

        private static bool HasAttributeWithCleanContent(this XElement element, string attributeName, string content)
        {
            return element.Attributes(attributeName).Any(xAttribute => Regex.Replace(xAttribute.Value, @"\s+", string.Empty).Equals(content, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary> 
        /// xrayparams are delimited by " " and key pairs are delimited by ",".
        /// Key Value: "key,value"
        ///            " " for next pair and 
        ///            "*" for a null value.
        /// Mapped key is divided by ","
        /// Mapped: Key: New Tag, Value: Abbreviation
        /// </summary>
        /// <param name="xrayparams">The content send back from the x-ray Device</param>
        /// <returns></returns>
        internal static IDictionary<string, string>GetDicomTagData(this string xrayparams)
        {
            // Null, empty or whitespace input gives an empty dictionary, never null.
            if (string.IsNullOrWhiteSpace(xrayparams))
            {
                return new Dictionary<string, string>();
            }

            // Each pair splits on the first comma only, so "kv,70,1" keeps "70,1" as its value;
            // tokens without a comma are dropped. Two keys mapping to the same tag make
            // ToDictionary throw.
            var xRayParams = xrayparams.Split(new []{" "}, StringSplitOptions.RemoveEmptyEntries)
                .Select(param => param.Split(new[] {','}, 2)).Where(paramToken => paramToken.Length == 2)
                .ToDictionary(key => TiffMappings.MapXRayParamAbbreviations(key[0]), value => value[1]);

            return xRayParams;
        }
    }
}
