namespace VelnoLin.Common.PackageDeployment
{
    /// <summary>
    /// Description of a stored deployment package.
    /// </summary>
    public class PackageInfoInternal
    {
        public string PackageName { get; set; }

        public string ProductDescription { get; set; }

        public string Version { get; set; }
    }
}
