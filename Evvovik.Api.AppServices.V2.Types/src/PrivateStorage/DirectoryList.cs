namespace Evvovik.Api.AppServices.V2.Types.PrivateStorage
{
    /// <summary>
    /// A folder of the private storage with its sub folders and files.
    /// </summary>
    public class DirectoryList
    {
        /// <summary>Path of the folder relative to the listed one ("" for the listed folder itself).</summary>
        public string Name { get; set; }

        public DirectoryList[] Directories { get; set; } = new DirectoryList[0];

        public FileInfo[] Files { get; set; } = new FileInfo[0];
    }
}
