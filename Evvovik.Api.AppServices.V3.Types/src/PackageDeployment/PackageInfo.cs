namespace Evvovik.Api.AppServices.V3.Types.PackageDeployment
{
    /// <summary>
    /// A deployment package stored on the server, as the V3 package service lists it.
    /// </summary>
    public class PackageInfo
    {
        public string PackageName { get; set; }

        public string ProductDescription { get; set; }

        public string Version { get; set; }
    }
}
