using System;

namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// An installed Windows Installer product.
    /// </summary>
    public class MsiProduct
    {
        public Guid ProductCode { get; set; }

        public string ProductName { get; set; }

        public Version Version { get; set; }

        public string InstallLocation { get; set; }
    }
}
