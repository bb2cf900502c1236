using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;

namespace VelnoLin.Business.Provisioning.Requests
{
    /// <summary>
    /// The firewall rules to create (or, for uninstalling, remove).
    /// </summary>
    public class AdjustFirewallRulesRequest : IAdjustFirewallRules
    {
        public AdjustFirewallRulesRequest(IEnumerable<PortRuleDescriptor> portRuleDescriptors)
        {
            // The list is copied, so later changes to the caller's sequence do not show here; null
            // becomes empty.
            PortRuleDescriptors = portRuleDescriptors?.ToList() ?? new List<PortRuleDescriptor>();
        }

        public List<PortRuleDescriptor> PortRuleDescriptors { get; }
    }
}
