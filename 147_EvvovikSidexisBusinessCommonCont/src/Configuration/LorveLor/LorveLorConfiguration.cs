/*
 * Settable configuration for the LorveLor connection: auto-discovery switch, address, port, mode,
 * credentials, and optional reconnect timeout and broadcast target. It carries a fixed type
 * identifier for the versioned configuration system and is never relevant for notification.
 */
using System.ComponentModel;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.LorveLor
{
    /// <summary>Represents the configurations for DS Hub.</summary>
    public class LorveLorConfiguration : IVersionableSidexisConfiguration
    {
        public string TypeIdentifier { get { return "LorveLorConfiguration"; } }

        public bool IsRelevantForNotification { get { return false; } }

        public bool IsAutoDiscoveryEnabled { get; set; }

        public string LorveLorIpAddress { get; set; }

        public int LorveLorPort { get; set; }

        public LorveLorMode HubMode { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// This is a nullable int with DefaultValue(null), so an unset value stays null rather than
        /// becoming zero.
        /// </summary>
        [DefaultValue(null)]
        public int? LorveLorReconnectTimeoutInSeconds { get; set; }

        public string DiscoveryBroadcastIpAddress { get; set; }

        [DefaultValue(null)]
        public int? DiscoveryBroadcastPort { get; set; }
    }
}
