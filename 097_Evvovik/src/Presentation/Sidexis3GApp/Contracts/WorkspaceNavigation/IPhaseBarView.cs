namespace Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation
{
    /// <summary>
    /// The bar of the main workflow phases.
    /// </summary>
    public interface IPhaseBarView
    {
    }
}
