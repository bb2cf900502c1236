namespace Evvovik.Api.Planning.V4.Configuration
{
    /// <summary>
    /// Registers an extension's workspace and the phase it is shown in; can be called once.
    /// </summary>
    public interface IWorkspaceAndPhaseRegistrar
    {
        void Configure(PhaseConfiguration phaseConfiguration, WorkspaceConfiguration workspaceConfiguration);
    }
}
