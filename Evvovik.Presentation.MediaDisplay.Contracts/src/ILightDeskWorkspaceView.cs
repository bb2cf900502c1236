namespace Evvovik.Presentation.MediaDisplay.Contracts
{
    /// <summary>
    /// The view of the light desk workspace; the layout manager resolves it for the light desk
    /// context (its view model is an <see cref="ILightDeskWorkspaceViewModel"/>), and the light desk
    /// toolbar follows its visibility.
    /// </summary>
    public interface ILightDeskWorkspaceView
    {
    }
}
