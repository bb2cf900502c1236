/*
 * Builds database descriptors from a hibernate configuration directory, for use when no other
 * source of descriptors is available.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Contracts
{
    public interface IDatabaseDescriptorFallbackFactory
    {
        IEnumerable<DatabaseDescriptor> Build(string hibernateConfigDirectory);
    }
}
