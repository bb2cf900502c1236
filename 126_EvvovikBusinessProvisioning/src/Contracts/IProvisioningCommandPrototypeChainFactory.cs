/*
 * Returns the command types, rather than instances, that make up the chain for a given
 * provisioning mode.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Contracts
{
    public interface IProvisioningCommandPrototypeChainFactory
    {
        IEnumerable<Type> CreateFor(Model.ProvisioningMode provisioningMode);
    }
}
