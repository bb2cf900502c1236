using System.Configuration;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Base URLs of the service groups, read from the application's "serviceConfiguration" section
    /// (see <see cref="ServiceConfigurationSection"/>) on each access.
    /// </summary>
    public static class ServiceGroupDescriptor
    {
        public const string AppServicesGroupName = "AppServices";
        public const string SecuredAppServicesGroupName = "SecuredAppServices";

        /// <summary>Base URL of the application services reached over plain HTTP.</summary>
        public static string AppServicesBaseUrl => GetBaseUrl(AppServicesGroupName);

        /// <summary>Base URL of the application services reached over HTTPS.</summary>
        public static string SecuredAppServicesBaseUrl => GetBaseUrl(SecuredAppServicesGroupName);

        /// <summary>
        /// The configured base URL of <paramref name="groupName"/> without a trailing slash, so a
        /// suffix such as "/v2" can be appended. Throws <see cref="ConfigurationErrorsException"/>
        /// when the section, the group or its URL is missing.
        /// </summary>
        public static string GetBaseUrl(string groupName)
        {
            var section = ConfigurationManager.GetSection(ServiceConfigurationSection.SectionName) as ServiceConfigurationSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException($"The configuration section '{ServiceConfigurationSection.SectionName}' is missing.");
            }

            var baseUrl = section.ServiceGroups[groupName]?.BaseUrl;
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                throw new ConfigurationErrorsException($"No base URL is configured for the service group '{groupName}'.");
            }

            return baseUrl.Trim().TrimEnd('/');
        }
    }
}
