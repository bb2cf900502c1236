/*
 * Fixed-shape cleanup descriptor for moving one file from a source path to a destination path; the
 * operation and resource kind are constants, and both paths are stored exactly as given.
 */
using Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    internal class ServerCleanupMoveFileDescriptor : IServerCleanupDescriptor
    {
        private readonly string _sourcePath;
        private readonly string _destinationPath;

        /// <summary>
        /// No validation happens here; both paths are only tested when the Assert extension is
        /// called.
        /// </summary>
        internal ServerCleanupMoveFileDescriptor(string sourcePath, string destinationPath)
        {
            _sourcePath = sourcePath;
            _destinationPath = destinationPath;
        }

        public VelnoLin.Business.Provisioning.Model.OperationType OperationType => VelnoLin.Business.Provisioning.Model.OperationType.MoveFile;

        public VelnoLin.Business.Provisioning.Model.ResourceType ResourceType => VelnoLin.Business.Provisioning.Model.ResourceType.File;

        public string SourcePath => _sourcePath;

        public string DestinationPath => _destinationPath;
    }
}
