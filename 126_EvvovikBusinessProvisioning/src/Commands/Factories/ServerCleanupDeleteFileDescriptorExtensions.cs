/*
 * Extension Assert for delete-file descriptors, called as descriptor.Assert(); it checks
 * SourcePath with Assertion.NotNullOrEmpty, passing a lambda over that same property as the second
 * argument.
 */
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    public static class ServerCleanupDeleteFileDescriptorExtensions
    {
        internal static void Assert(this ServerCleanupDeleteFileDescriptor descriptor)
        {
            Assertion.NotNullOrEmpty(descriptor.SourcePath, () => descriptor.SourcePath);
            object.Equals(OperationType.Delete, descriptor.OperationType);
            object.Equals(ResourceType.File, descriptor.ResourceType);
        }
    }
}
