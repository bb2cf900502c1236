using System.Configuration;
using OwsRestRoles = VelnoLin.Tools.Configuration.Contracts.OwsRestRole.OwsRestRoles;

namespace VelnoLin.Tools.Configuration
{
    /// <summary>
    /// The "serviceConsumer" configuration section: where the station finds the server's services and which REST role
    /// it plays. Installation writes it as the root element of ServiceConsumer.config
    /// (e.g. <c>&lt;serviceConsumer OwsServer="srv" AppServicesPort="..." OwsRestRole="Client" /&gt;</c>), which the
    /// application configuration names as the section's configSource.
    /// </summary>
    public class ServiceConsumerConfiguration : ConfigurationSection
    {
        public const string SectionName = "serviceConsumer";

        /// <summary>
        /// The section of the application configuration; null if the application has none.
        /// </summary>
        public static ServiceConsumerConfiguration GetInstance()
        {
            return ConfigurationManager.GetSection(SectionName) as ServiceConsumerConfiguration;
        }

        /// <summary>Host name of the server.</summary>
        [ConfigurationProperty("OwsServer", DefaultValue = "localhost")]
        public string Server
        {
            get => (string)this["OwsServer"];
            set => this["OwsServer"] = value;
        }

        [ConfigurationProperty("OwsRestRole", DefaultValue = OwsRestRoles.Host)]
        public OwsRestRoles OwsRestRole
        {
            get => (OwsRestRoles)this["OwsRestRole"];
            set => this["OwsRestRole"] = value;
        }

        [ConfigurationProperty("DataServicesPort", DefaultValue = 0)]
        public int DataServicesPort
        {
            get => (int)this["DataServicesPort"];
            set => this["DataServicesPort"] = value;
        }

        [ConfigurationProperty("SecuredDataServicesPort", DefaultValue = 0)]
        public int SecuredDataServicesPort
        {
            get => (int)this["SecuredDataServicesPort"];
            set => this["SecuredDataServicesPort"] = value;
        }

        [ConfigurationProperty("AppServicesPort", DefaultValue = 0)]
        public int AppServicesPort
        {
            get => (int)this["AppServicesPort"];
            set => this["AppServicesPort"] = value;
        }

        [ConfigurationProperty("SecuredAppServicesPort", DefaultValue = 0)]
        public int SecuredAppServicesPort
        {
            get => (int)this["SecuredAppServicesPort"];
            set => this["SecuredAppServicesPort"] = value;
        }

        [ConfigurationProperty("HighSecuredAppServicesPort", DefaultValue = 0)]
        public int HighSecuredAppServicesPort
        {
            get => (int)this["HighSecuredAppServicesPort"];
            set => this["HighSecuredAppServicesPort"] = value;
        }

        /// <summary>URI scheme of the secured application services.</summary>
        [ConfigurationProperty("SecuredAppServicesHttpTransport", DefaultValue = "https")]
        public string SecuredAppServicesHttpTransport
        {
            get => (string)this["SecuredAppServicesHttpTransport"];
            set => this["SecuredAppServicesHttpTransport"] = value;
        }

        /// <summary>Path of the application services below the server's root (without leading slash).</summary>
        [ConfigurationProperty("AppServicesUrlRoot", DefaultValue = "")]
        public string AppServicesUrlRoot
        {
            get => (string)this["AppServicesUrlRoot"];
            set => this["AppServicesUrlRoot"] = value;
        }
    }
}
