namespace VelnoLin.Tools.ServiceDiscovery
{
    /// <summary>
    /// A service that can describe itself for discovery.
    /// </summary>
    public interface IEndpointInfoProvider
    {
        /// <summary>Builds the service's endpoint description from the current configuration.</summary>
        EndpointInfo TryBuildEndpointInfo();
    }
}
