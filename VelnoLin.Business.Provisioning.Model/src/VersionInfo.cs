using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.Configuration.Settings;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// The version provisioning installs and the earlier versions it accepts, taken from <see cref="VersionInfoSettings"/>.
    /// </summary>
    public class VersionInfo
    {
        public VersionDescriptor TargetVersionDescriptor { get; private set; }

        /// <summary>
        /// Starts empty, not null, so reading it before Configure gives an empty list.
        /// </summary>
        public List<VersionDescriptor> SupportedVersionDescriptors { get; private set; } = new List<VersionDescriptor>();

        public void Configure(VersionInfoSettings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            // A missing TargetVersion gives a null descriptor, which Assert reports as not
            // configured.
            TargetVersionDescriptor = ToDescriptor(settings.TargetVersion, settings.Tenant);
            // A null list becomes empty and null entries are skipped, so the list never holds
            // null. Every descriptor takes the tenant of the settings.
            SupportedVersionDescriptors = (settings.SupportedVersions ?? new List<TargetVersionSettings>())
                .Where(version => version != null)
                .Select(version => ToDescriptor(version, settings.Tenant))
                .ToList();
        }

        /// <summary>
        /// Throws <see cref="InvalidOperationException"/> unless a target version with ids has been configured.
        /// </summary>
        public void Assert()
        {
            if (TargetVersionDescriptor == null)
            {
                throw new InvalidOperationException("The version info is not configured.");
            }

            // Both ids must be non-empty GUIDs and the version text must not be blank. Package is
            // not checked.
            if (TargetVersionDescriptor.VersionId == Guid.Empty || TargetVersionDescriptor.PackageId == Guid.Empty
                || string.IsNullOrWhiteSpace(TargetVersionDescriptor.Version))
            {
                throw new InvalidOperationException($"The target version '{TargetVersionDescriptor}' is incomplete.");
            }
        }

        private static VersionDescriptor ToDescriptor(TargetVersionSettings settings, string tenant)
        {
            if (settings == null)
            {
                return null;
            }

            return new VersionDescriptor
            {
                Package = settings.Package,
                PackageId = settings.PackageId,
                Version = settings.Version,
                VersionId = settings.VersionId,
                Tenant = tenant
            };
        }
    }
}
