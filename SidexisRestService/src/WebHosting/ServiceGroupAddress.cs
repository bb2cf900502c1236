using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.Core;

namespace SidexisRestService.WebHosting
{
    /// <summary>
    /// A service group of the server's service configuration (ServiceConfiguration.config): its name and the base URL
    /// its clients reach it under, which gives the scheme, port and path the server serves it at.
    /// </summary>
    public class ServiceGroupAddress
    {
        public const string DataServicesGroupName = "DataServices";
        public const string SecuredDataServicesGroupName = "SecuredDataServices";
        public const string HighSecuredAppServicesGroupName = "HighSecuredAppServices";

        /// <summary>
        /// The groups the server serves: the data services (the data controllers, the maintenance service) and the app
        /// services (the Web API facades).
        /// </summary>
        public static readonly IReadOnlyList<string> GroupNames = new[]
        {
            DataServicesGroupName,
            SecuredDataServicesGroupName,
            ServiceGroupDescriptor.AppServicesGroupName,
            ServiceGroupDescriptor.SecuredAppServicesGroupName,
            HighSecuredAppServicesGroupName
        };

        public ServiceGroupAddress(string name, string baseUrl)
        {
            Name = name;
            BaseUrl = baseUrl;
            Uri = new Uri(baseUrl);
        }

        public string Name { get; }

        public string BaseUrl { get; }

        public Uri Uri { get; }

        public int Port => Uri.Port;

        public bool IsHttps => Uri.Scheme == Uri.UriSchemeHttps;

        /// <summary>
        /// The path the group's services are under ("/evvovik/gbe/..."), without a trailing slash.
        /// </summary>
        public string PathBase => Uri.AbsolutePath.TrimEnd('/');

        public bool IsDataServices => Name == DataServicesGroupName || Name == SecuredDataServicesGroupName;

        /// <summary>
        /// The groups of the configuration; a missing group stops the start (<see cref="ServiceGroupDescriptor.GetBaseUrl"/>).
        /// </summary>
        public static IList<ServiceGroupAddress> ReadConfigured()
        {
            return GroupNames.Select(name => new ServiceGroupAddress(name, ServiceGroupDescriptor.GetBaseUrl(name))).ToList();
        }
    }
}
