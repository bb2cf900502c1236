using System.Collections.Generic;

namespace VelnoLin.Common.PackageDeployment
{
    /// <summary>
    /// The deployment packages (zip files) the server keeps for its clients, addressed by package
    /// name.
    /// </summary>
    public interface IServerPackageManager
    {
        /// <summary>Descriptions of every stored package.</summary>
        IEnumerable<PackageInfoInternal> Packages { get; }

        /// <summary>The stored package named <paramref name="packageName"/> with its content.</summary>
        ServerPackage LoadPackage(string packageName);

        /// <summary>Stores <paramref name="content"/> as the package <paramref name="packageName"/>, replacing a stored one.</summary>
        void SaveOrUpdatePackage(string packageName, byte[] content);

        /// <summary>Deletes the package if it is stored; an unknown name is no error.</summary>
        void TryDelete(string packageName);
    }
}
