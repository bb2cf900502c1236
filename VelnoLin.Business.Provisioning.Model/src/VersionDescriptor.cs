using System;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// A product version: package and version with their ids, and the tenant.
    /// </summary>
    public class VersionDescriptor
    {
        public string Package { get; set; }

        public Guid PackageId { get; set; }

        public string Version { get; set; }

        public Guid VersionId { get; set; }

        public string Tenant { get; set; }

        public override string ToString()
        {
            return $"{Package} {Version} ({VersionId})";
        }
    }
}
