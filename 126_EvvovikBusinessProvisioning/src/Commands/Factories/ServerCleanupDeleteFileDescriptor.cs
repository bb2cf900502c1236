/*
 * Fixed-shape cleanup descriptor for deleting one file: the operation and resource kind are
 * constants, only the source path varies, and the destination is always null.
 */
using Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    internal class ServerCleanupDeleteFileDescriptor : IServerCleanupDescriptor
    {
        private readonly string _sourcePath;

        /// <summary>
        /// Stores the path unchecked; the Assert extension is where it gets tested for null or
        /// empty.
        /// </summary>
        internal ServerCleanupDeleteFileDescriptor(string sourcePath)
        {
            _sourcePath = sourcePath;
        }

        public VelnoLin.Business.Provisioning.Model.OperationType OperationType => VelnoLin.Business.Provisioning.Model.OperationType.Delete;

        public VelnoLin.Business.Provisioning.Model.ResourceType ResourceType => VelnoLin.Business.Provisioning.Model.ResourceType.File;

        public string SourcePath => _sourcePath;

        public string DestinationPath => null;
    }
}
