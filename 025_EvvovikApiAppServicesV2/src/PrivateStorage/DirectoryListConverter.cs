/*
 * Builds a DirectoryList tree from a file system directory for the private storage API, recursing
 * into subdirectories and giving each file a download URL made from a base address and its path
 * relative to the listed root.
 */
using System.Linq;
using Evvovik.Api.AppServices.V2.Types.PrivateStorage;
using FileInfo = Evvovik.Api.AppServices.V2.Types.PrivateStorage.FileInfo;

namespace Evvovik.Api.AppServices.V2.PrivateStorage
{
    internal class DirectoryListConverter
    {
        private readonly System.IO.DirectoryInfo _directoryInfo;
        private readonly string _baseAddress;

        public DirectoryListConverter(System.IO.DirectoryInfo directoryInfo, string baseAddress)
        {
            _directoryInfo = directoryInfo;
            _baseAddress = baseAddress;
        }

        public DirectoryList ToDirectoryList()
        {
            return ToDirectoryList(_directoryInfo, string.Empty);
        }

        /// <summary>
        /// Names are relative paths built during the recursion, e.g. root "", child "/a",
        /// grandchild "/a/b". The root is depth 0, and a directory reached at depth 8 becomes an
        /// empty DirectoryList with no name, so the root and seven levels beneath it are listed.
        /// </summary>
        private DirectoryList ToDirectoryList(System.IO.DirectoryInfo directoryInfo, string relativePath, int depth = 0)
        {
            if (depth > 7)
            {
                return new DirectoryList();
            }

            return new DirectoryList
            {
                Name = relativePath,
                Directories = directoryInfo.GetDirectories().Select(info => ToDirectoryList(info, relativePath + "/" + info.Name, depth + 1)).ToArray(),
                Files = directoryInfo.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly).Select(fileInfo => ToFileInfo(fileInfo, relativePath)).ToArray()
            };
        }

        /// <summary>
        /// Only the file name is URL-encoded and the relative path is appended as built; e.g. base
        /// ".../ns", path "/a" and file "x y.txt" give ".../ns/a/x+y.txt".
        /// </summary>
        private FileInfo ToFileInfo(System.IO.FileInfo fileInfo, string relativePath)
        {
            return new FileInfo
            {
                CreationTime = fileInfo.CreationTime,
                Name = fileInfo.Name,
                SizeInBytes = fileInfo.Length,
                GetUrl = _baseAddress + relativePath + "/" + System.Web.HttpUtility.UrlEncode(fileInfo.Name)
            };
        }
    }
}
