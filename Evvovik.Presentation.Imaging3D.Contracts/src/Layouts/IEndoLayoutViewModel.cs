namespace Evvovik.Presentation.Imaging3D.Contracts.Layouts
{
    /// <summary>The view model of the endodontic layout.</summary>
    public interface IEndoLayoutViewModel : IImaging3DLayoutViewModel
    {
    }
}
