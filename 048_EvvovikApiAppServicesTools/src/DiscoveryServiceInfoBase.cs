/*
 * Builds the service-discovery endpoint record for one versioned app service. Subclasses supply
 * the id, address suffix, version number and HTTPS flag, and TryBuildEndpointInfo combines them
 * with the target package settings and an assembly version.
 */
using System;
using System.Reflection;
using VelnoLin.Business.Provisioning.Configuration.Provider;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.ServiceDiscovery;
using VelnoLin.Services.Core;

namespace Evvovik.Api.AppServicesTools
{
    public abstract class DiscoveryServiceInfoBase : IEndpointInfoProvider
    {
        readonly ILogger _logger;

        protected abstract Guid ServiceGuid { get; }
        protected abstract string BaseAddressSuffix { get; }
        protected abstract int Version { get; }
        protected abstract bool IsHttpsEnabled { get; }

        protected DiscoveryServiceInfoBase(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        public EndpointInfo TryBuildEndpointInfo()
        {
            var targetVersionSettings = new TargetVersionSettingsProvider().GetSettings();
            // GetExecutingAssembly returns the assembly holding this method, so this is the
            // version of the assembly defining the base class, not of a subclass in another
            // assembly.
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // For Version 4 this gives "4.0.0".
            var assemblyFileVersion = $"{Version}.0.0";
            return new EndpointInfo(ServiceGuid,
                targetVersionSettings.Package + $" App Services V{Version}, assembly version {assemblyVersion}",
                targetVersionSettings.Version,
                $"Sidexis Application Service Version {Version}",
                (IsHttpsEnabled ? ServiceGroupDescriptor.SecuredAppServicesBaseUrl : ServiceGroupDescriptor.AppServicesBaseUrl) + BaseAddressSuffix,
                IsHttpsEnabled,
                assemblyFileVersion);
        }
    }
}
