namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// The view of the 3D workspace; the layout manager hands it its view model.
    /// </summary>
    public interface IImaging3DWorkspaceView
    {
        IImaging3DWorkspaceViewModel ViewModel { get; set; }
    }
}
