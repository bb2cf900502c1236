/*
 * Describes one server cleanup item: which operation to run, on what kind of resource, and its
 * source and destination paths.
 */
using VelnoLin.Business.Provisioning.Model;

namespace Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning
{
    public interface IServerCleanupDescriptor
    {
        OperationType OperationType { get; }

        ResourceType ResourceType { get; }

        string SourcePath { get; }

        string DestinationPath { get; }
    }
}
