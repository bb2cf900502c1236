/*
 * Query that asks for a CommandPrototypeChain selected by a provisioning type and a provisioning
 * mode. It holds only these two values.
 */
using VelnoLin.Fundamentals.Contracts.QueryProcessing;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Models;

namespace Evvovik.Business.Provisioning.Queries
{
    public class GetProvisioningCommandPrototypeChainQuery : IQuery<CommandPrototypeChain>
    {
        public ProvisioningType ProvisioningType { get; set; }
        public ProvisioningMode ProvisioningMode { get; set; }
    }
}
