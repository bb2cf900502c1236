using System;

namespace Evvovik.Api.AppServices.V2.Types.PrivateStorage
{
    /// <summary>
    /// A file of the private storage and the URL it is downloaded from.
    /// </summary>
    public class FileInfo
    {
        public string Name { get; set; }

        public DateTime CreationTime { get; set; }

        public long SizeInBytes { get; set; }

        public string GetUrl { get; set; }
    }
}
