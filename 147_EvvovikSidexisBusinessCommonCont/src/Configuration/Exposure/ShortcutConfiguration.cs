/*
 * Versionable configuration for an exposure shortcut: a device uid and two template names. Setting
 * any of the three clears IsDefault, so only an untouched instance reports default.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Exposure
{
    using VelnoLin.Business.Model.Contracts.Configuration;
    using System.Xml.Serialization;

    public class ShortcutConfiguration : IVersionableConfiguration
    {
        public string TypeIdentifier => "ShortcutConfiguration";

        private string _deviceUid;
        public string DeviceUid
        {
            get => _deviceUid;
            // Any assignment clears the flag, even null or an unchanged value, and nothing on the
            // instance sets it back to true.
            set
            {
                _deviceUid = value;
                IsDefault = false;
            }
        }

        private string _templateName;
        public string TemplateName
        {
            get => _templateName;
            set
            {
                _templateName = value;
                IsDefault = false;
            }
        }

        private string _templateLogicalName;
        public string TemplateLogicalName
        {
            get => _templateLogicalName;
            set
            {
                _templateLogicalName = value;
                IsDefault = false;
            }
        }

        /// <summary>
        /// The flag is not written to XML; on load, XmlSerializer calls the setters of the stored
        /// properties, so an instance with any of them present reads as not default.
        /// </summary>
        [XmlIgnore]
        public bool IsDefault { get; private set; } = true;
    }
}
