using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Creates and removes inbound "allow" firewall rules for local ports with netsh advfirewall.
    /// </summary>
    public static class FirewallRulesOperations
    {
        /// <summary>
        /// Replaces each rule: a rule of the same name is removed, then the rule is added. Throws
        /// when a rule cannot be added.
        /// </summary>
        public static void AdjustFirewallRules(IAdjustFirewallRules rules, out IList<string> infos, out IList<string> warnings, CancellationToken cancellationToken)
        {
            if (rules == null) throw new ArgumentNullException(nameof(rules));

            infos = new List<string>();
            warnings = new List<string>();

            foreach (var rule in rules.PortRuleDescriptors ?? new List<PortRuleDescriptor>())
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (rule.LocalPorts == null || rule.LocalPorts.Ports.Count == 0)
                {
                    warnings.Add($"Firewall rule '{rule.Name}' has no ports and was skipped.");
                    continue;
                }

                if (SystemTool.Run("netsh.exe", $"advfirewall firewall delete rule name={NetshTool.Quote(rule.Name)}", "delete a firewall rule", false) == 0)
                {
                    infos.Add($"Existing firewall rule '{rule.Name}' removed.");
                }

                var code = SystemTool.Run("netsh.exe", BuildAddArguments(rule), "add a firewall rule", false);
                if (code != 0)
                {
                    throw new InvalidOperationException($"The firewall rule '{rule}' could not be added (netsh exit code {code}).");
                }

                infos.Add($"Firewall rule '{rule}' added.");
            }
        }

        /// <summary>
        /// Removes the rules by name. The removed names come back in removedRules, names without a
        /// rule in inexistentRules; neither fails the operation.
        /// </summary>
        public static void RemoveFirewallRules(IEnumerable<string> ruleNames, out IList<string> removedRules, out IList<string> inexistentRules, CancellationToken cancellationToken)
        {
            if (ruleNames == null) throw new ArgumentNullException(nameof(ruleNames));

            removedRules = new List<string>();
            inexistentRules = new List<string>();

            foreach (var name in ruleNames)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (SystemTool.Run("netsh.exe", $"advfirewall firewall delete rule name={NetshTool.Quote(name)}", "delete a firewall rule", false) == 0)
                {
                    removedRules.Add(name);
                }
                else
                {
                    inexistentRules.Add(name);
                }
            }
        }

        /// <summary>
        /// For example: advfirewall firewall add rule name="Service" description="Allow Service"
        /// dir=in action=allow protocol=TCP localport=42927,42928 interfacetype=any.
        /// </summary>
        internal static string BuildAddArguments(PortRuleDescriptor rule)
        {
            var ports = string.Join(",", rule.LocalPorts.Ports.Select(port => port.ToString(CultureInfo.InvariantCulture)));
            var arguments = $"advfirewall firewall add rule name={NetshTool.Quote(rule.Name)}";
            if (!string.IsNullOrWhiteSpace(rule.Description))
            {
                arguments += $" description={NetshTool.Quote(rule.Description)}";
            }

            return arguments + $" dir=in action=allow protocol={(rule.Protocol == Protocol.Udp ? "UDP" : "TCP")} localport={ports} interfacetype={ToInterfaceType(rule.InterfaceType)}";
        }

        private static string ToInterfaceType(InterfaceType interfaceType)
        {
            switch (interfaceType)
            {
                case InterfaceType.Lan:
                    return "lan";
                case InterfaceType.Wireless:
                    return "wireless";
                case InterfaceType.RemoteAccess:
                    return "ras";
                default:
                    return "any";
            }
        }
    }
}
