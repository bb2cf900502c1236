namespace VelnoLin.Common.PackageDeployment
{
    /// <summary>
    /// A stored deployment package with its content: the zip file's bytes and the file name it is
    /// handed out under.
    /// </summary>
    public class ServerPackage
    {
        public string FileName { get; set; }

        public byte[] PackageContent { get; set; }
    }
}
