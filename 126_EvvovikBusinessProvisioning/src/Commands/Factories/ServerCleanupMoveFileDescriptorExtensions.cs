/*
 * Extension Assert for move-file descriptors that runs Assertion.NotNullOrEmpty on SourcePath and
 * then on DestinationPath, each time with a lambda over the checked property.
 */
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    public static class ServerCleanupMoveFileDescriptorExtensions
    {
        internal static void Assert(this ServerCleanupMoveFileDescriptor descriptor)
        {
            Assertion.NotNullOrEmpty(descriptor.SourcePath, () => descriptor.SourcePath);
            Assertion.NotNullOrEmpty(descriptor.DestinationPath, () => descriptor.DestinationPath);
            object.Equals(OperationType.MoveFile, descriptor.OperationType);
            object.Equals(ResourceType.File, descriptor.ResourceType);
        }
    }
}
