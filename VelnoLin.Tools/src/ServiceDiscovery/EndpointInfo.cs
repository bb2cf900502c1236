using System;

namespace VelnoLin.Tools.ServiceDiscovery
{
    /// <summary>
    /// What a service publishes about itself for discovery: its fixed identity, names, versions
    /// and the address it is reached under.
    /// </summary>
    public class EndpointInfo
    {
        public EndpointInfo(Guid serviceGuid, string displayName, string productVersion, string description, string baseAddress, bool isHttpsEnabled, string fileVersion)
        {
            ServiceGuid = serviceGuid;
            DisplayName = displayName;
            ProductVersion = productVersion;
            Description = description;
            BaseAddress = baseAddress;
            IsHttpsEnabled = isHttpsEnabled;
            FileVersion = fileVersion;
        }

        /// <summary>Identifies the service; stays the same across versions and installations.</summary>
        public Guid ServiceGuid { get; }

        public string DisplayName { get; }

        /// <summary>Version of the product package the service belongs to.</summary>
        public string ProductVersion { get; }

        public string Description { get; }

        /// <summary>Absolute URL the service is reached under.</summary>
        public string BaseAddress { get; }

        /// <summary>True when <see cref="BaseAddress"/> is an HTTPS address.</summary>
        public bool IsHttpsEnabled { get; }

        /// <summary>Version of the service's interface, e.g. "4.0.0".</summary>
        public string FileVersion { get; }
    }
}
