using System;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// Describes the firewall rules to create or remove.
    /// </summary>
    public interface IAdjustFirewallRules
    {
        /// <summary>
        /// The property has only a getter, but any consumer can still change the returned List
        /// itself.
        /// </summary>
        List<PortRuleDescriptor> PortRuleDescriptors { get; }
    }
}
