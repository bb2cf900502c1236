namespace Evvovik.Api.Planning.V5.Configuration
{
    /// <summary>
    /// An extension module of the planning API (found in a "*Module.dll" next to the program). The program first asks
    /// it for its probing paths, loads its dependencies and then lets it configure its media, settings, shell,
    /// workspaces and exports on the host.
    /// </summary>
    public interface IApiClientModule
    {
        void ConfigureProbingPaths(IRuntimeRegistrar runtimeRegistrar);

        void Configure(IOwsExtensionHost host);
    }
}
