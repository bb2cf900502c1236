namespace VelnoLin.Common.PackageDeployment
{
    /// <summary>
    /// The client's side of the package deployment: fetches the packages the server keeps for its clients
    /// (see <see cref="IServerPackageManager"/>) into the client's deployment folder.
    /// </summary>
    public interface IClientPackageManager
    {
        /// <summary>
        /// Compares the server's packages with the deployed ones and deploys the new or changed ones.
        /// </summary>
        void CheckServerForPackageUpdates();

        /// <summary>
        /// The folder the packages are deployed to (modules found there are loaded too).
        /// </summary>
        string GetDeploymentPath();
    }
}
