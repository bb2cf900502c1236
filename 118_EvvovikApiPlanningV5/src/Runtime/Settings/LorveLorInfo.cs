#nullable enable
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.LorveLor;
namespace Evvovik.Api.Planning.V5.Runtime.Settings;

/// <summary>
/// Settings of the Digital Sensor HUB
/// </summary>
public sealed class LorveLorInfo
{
    /// <summary>
    /// IP address of the Hub
    /// </summary>
    public string LorveLorIpAddress { get; }

    /// <summary>
    /// IP address where Hub operates discovery broadcasts.
    /// </summary>
    public string DiscoveryBroadcastIpAddress { get; }

    /// <summary>
    /// Port where Hub operates discovery broadcasts.
    /// </summary>
    public int DiscoveryBroadcastPort { get; }

    /// <summary>
    /// Enabled state of automatic discovery of Hub devices.
    /// </summary>
    public bool IsAutoDiscoveryEnabled { get; }

    /// <summary>
    /// HUB mode.
    /// </summary>
    public LorveLorMode HubMode { get; }

    /// <summary>
    /// Patient Adapter Name.
    /// </summary>
    public string PatientAdapterName { get; }

    /// <summary>
    /// Patient Adapter Source Identifier.
    /// </summary>
    public string PatientAdapterSourceIdentifier { get; }
}
