/*
 * Carries out the file and folder cleanup steps described by the command, each one under
 * impersonation of the command's credentials. HandleAsync asserts the command, then
 * DoServerCleanUpAsync walks the descriptors in order and awaits each before starting the next.
 * ExecuteServerCleanUpAsync runs ProcessCleanupRequest impersonated and throws
 * InvalidOperationException when it returns false, which stops the remaining descriptors.
 * ProcessCleanupRequest treats a missing source as success; otherwise it dispatches to DeleteItem
 * or MoveItem. Those two catch their own exceptions, log them and report the outcome as a bool.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.Impersonation;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.Exceptions;
using Evvovik.Business.Provisioning.Commands.ServerProvisioning;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public class ServerCleanupCommandHandler : IAsyncCommandHandler<ServerCleanupCommand>
    {
        private readonly ILogger _logger;
        public ServerCleanupCommandHandler([InjectLogger(LoggerType.Console)] ILogger logger)
        {
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
        }

        public async Task HandleAsync(ServerCleanupCommand command, CancellationToken cancellationToken)
        {
            ServerCleanupCommandExtensions.Assert(command);
            cancellationToken.ThrowIfCancellationRequested();
            await DoServerCleanUpAsync(_logger, command.Credentials, command.Descriptors, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Being protected, this method can be called from derived classes with other credentials
        /// or descriptors. An empty collection does nothing and completes at once.
        /// </summary>
        protected async Task DoServerCleanUpAsync(ILogger logger, UserCredentials credentials, ICollection<IServerCleanupDescriptor> descriptors, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Descriptors run strictly one after another. The first failure throws, later
            // descriptors are not processed, and work already done by earlier ones stays done.
            foreach (var serverCleanupDescriptor in descriptors)
            {
                await ExecuteServerCleanUpAsync(logger, credentials, serverCleanupDescriptor, cancellationToken).ConfigureAwait(false);
            }
        }

        private static async Task ExecuteServerCleanUpAsync(ILogger logger, UserCredentials credentials, IServerCleanupDescriptor descriptor, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The token is captured in the closure, so it is checked again inside the impersonated
            // call.
            System.Func<bool> func = () => { return ProcessCleanupRequest(logger, descriptor, cancellationToken); };

            bool succeeded = await ImpersonationManager.RunImpersonatedAsync(
                    credentials,
                    func,
                    LogonType.Interactive,
                    LogonProvider.Default,
                    cancellationToken)
                .ConfigureAwait(false);

            // A false result comes from an unknown operation type or from a delete or move error
            // that was caught and logged. Either way it becomes an exception naming the source
            // path.
            if (!succeeded)
            {
                throw new System.InvalidOperationException("Server cleanup failed for " + descriptor.SourcePath);
            }
        }

        private static bool ProcessCleanupRequest(ILogger logger, IServerCleanupDescriptor descriptor, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (descriptor.OperationType == VelnoLin.Business.Provisioning.Model.OperationType.Delete)
            {
                // A source that no longer exists counts as done, so running the same cleanup again
                // succeeds instead of failing.
                if (!ItemExists(descriptor.SourcePath, descriptor.ResourceType, cancellationToken))
                {
                    return true;
                }
                else
                {
                    return DeleteItem(logger, descriptor.SourcePath, descriptor.ResourceType);
                }
            }

            // Move and MoveFile share one path. MoveItem chooses the file or folder handling from
            // ResourceType, not from the operation type.
            if (descriptor.OperationType == VelnoLin.Business.Provisioning.Model.OperationType.Move
                || descriptor.OperationType == VelnoLin.Business.Provisioning.Model.OperationType.MoveFile)
            {
                if (!ItemExists(descriptor.SourcePath, descriptor.ResourceType, cancellationToken))
                {
                    return true;
                }
                else
                {
                    return MoveItem(logger, descriptor.SourcePath, descriptor.DestinationPath, descriptor.ResourceType);
                }
            }

            // Only Delete and Move (MoveFile, the file moves the factory emits) are handled; anything else
            // is logged and reported as false.
            logger.Error("Unknown OperationType " + descriptor.OperationType);
            return false;
        }

        /// <summary>
        /// Only File and Folder are checked. Any other resource type reports false, so
        /// ProcessCleanupRequest returns true without acting on it.
        /// </summary>
        private static bool ItemExists(string sourcePath, VelnoLin.Business.Provisioning.Model.ResourceType resourceType, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (resourceType == VelnoLin.Business.Provisioning.Model.ResourceType.File)
            {
                return System.IO.File.Exists(sourcePath);
            }
            else if (resourceType == VelnoLin.Business.Provisioning.Model.ResourceType.Folder)
            {
                return System.IO.Directory.Exists(sourcePath);
            }

            return false;
        }

        private static bool MoveItem(ILogger logger, string sourcePath, string destinationPath, VelnoLin.Business.Provisioning.Model.ResourceType resourceType)
        {
            //now the file can be moved to the destination
            if (resourceType == VelnoLin.Business.Provisioning.Model.ResourceType.File)
            {
                //make sure directorty exists
                try
                {
                    // GetDirectoryName returns null for a root path, and then no directory is
                    // created. For a destination dir\sub\file.txt, this step makes sure dir\sub
                    // exists.
                    string path = System.IO.Path.GetDirectoryName(destinationPath);
                    if (path != null && !System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                }
                catch (System.Exception ex)
                {
                    logger.Error("can't create directory in " + destinationPath, ex);
                    return false;
                }

                //delete target file if exists
                if (System.IO.File.Exists(destinationPath) && System.IO.File.Exists(sourcePath))
                {
                    try
                    {
                        System.IO.File.Delete(destinationPath);
                        logger.Info("deleted file " + destinationPath);
                    }
                    catch (System.Exception ex)
                    {
                        logger.Error("can't delete file " + destinationPath, ex);
                        return true;
                    }
                }
                //move the file to its destination
                try
                {
                    // Failures such as a locked source or missing rights for the impersonated
                    // account are logged and return false, which the caller turns into an
                    // exception.
                    System.IO.File.Move(sourcePath, destinationPath);
                    logger.Info("moved file " + sourcePath + " to " + destinationPath);
                    return true;
                }
                catch (System.Exception ex)
                {
                    logger.Error("can't move file " + sourcePath + " to " + destinationPath, ex);
                    return false;
                }
            }
            else if (resourceType == VelnoLin.Business.Provisioning.Model.ResourceType.Folder)
            {
                try
                {
                    // Directory.Move moves the whole tree and fails if the destination already
                    // exists. Nothing in this branch removes an existing target first.
                    System.IO.Directory.Move(sourcePath, destinationPath);
                    logger.Info("mover folder " + sourcePath + " to " + destinationPath);
                    return true;
                }
                catch (System.Exception ex)
                {
                    logger.Error("can't move folder " + sourcePath + " to " + destinationPath, ex);
                    return false;
                }
            }
            // This line is not reached from ProcessCleanupRequest, because ItemExists has already
            // returned false for any type other than File and Folder.
            return false;
        }

        private static bool DeleteItem(ILogger logger, string sourcePath, VelnoLin.Business.Provisioning.Model.ResourceType resourceType)
        {
            if (resourceType == VelnoLin.Business.Provisioning.Model.ResourceType.File)
            {
                try
                {
                    System.IO.File.Delete(sourcePath);
                    logger.Info("deleted file " + sourcePath);
                    return true;
                }
                catch (System.Exception ex)
                {
                    logger.Error("can't delete file " + sourcePath, ex);
                    return false;
                }
            }
            if (resourceType == VelnoLin.Business.Provisioning.Model.ResourceType.Folder)
            {
                try
                {
                    // Only files directly inside the folder are deleted, each one logged.
                    // Subfolders are left alone, so the non-recursive Directory.Delete throws
                    // IOException if any remain. In that case this returns false, while the files
                    // already deleted stay deleted.
                    System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(sourcePath);
                    foreach (var file in directory.GetFiles())
                    {
                        file.Delete();
                        logger.Info("deleted " + file.FullName);
                    }
                    System.IO.Directory.Delete(sourcePath);
                    logger.Info("deleted folder " + sourcePath);
                    return true;
                }
                catch (System.Exception ex)
                {
                    logger.Error("can't delete folder " + sourcePath, ex);
                    return false;
                }
            }

            return false;
        }
    }
}
