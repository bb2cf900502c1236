/*
 * Maps product codes to versions and back, using the supported version descriptors from the server
 * settings, which are read once in the constructor. Both directions return null for null input and
 * throw ProvisioningException when no descriptor matches. More than one match makes
 * SingleOrDefault throw InvalidOperationException.
 */
using System;
using System.Linq;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;

namespace Evvovik.Business.Provisioning.Configuration.Provider
{
    public class ProvisioningVersionInfoProvider
    {
        private readonly VersionInfo _versionInfo = new VersionInfo();

        public ProvisioningVersionInfoProvider(ServerProvisioningModelSettingsProvider settingsProvider)
        {
            Assert.AssertNotNull(settingsProvider, nameof(settingsProvider));

            var settings = settingsProvider.GetSettings();
            _versionInfo.Configure(settings.VersionInfoSettings);
        }

        public Version TryConvertProductCodeToVersion(Guid? productCode)
        {
            if (!productCode.HasValue)
            {
                return null;
            }

            var descriptor = _versionInfo.SupportedVersionDescriptors.SingleOrDefault(versionSetting => versionSetting.VersionId.Equals(productCode));
            if (descriptor == null)
            {
                throw new ProvisioningException($"Unsupported product code: {productCode}.");
            }

            // The descriptor's version string is parsed in full, so a four-part string yields a
            // four-part version.
            if (!Version.TryParse(descriptor.Version, out var result))
            {
                throw new ProvisioningException($"Unable to parse target version from: '{descriptor.Version}'.");
            }

            return result;
        }

        public Guid? TryConvertVersionToProductCode(Version version)
        {
            if (version == null)
            {
                return null;
            }

            var descriptor = _versionInfo.SupportedVersionDescriptors.SingleOrDefault(versionSetting => versionSetting.Version.Equals(version.ToString(3)));
            if (descriptor == null)
            {
                throw new ProvisioningException($"Unexpected version: {version}.");
            }

            return descriptor.VersionId;
        }
    }
}
