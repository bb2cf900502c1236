namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    /// <summary>Handles user input (zoom, pan, drawing...) on a media frame.</summary>
    public interface IInteractor
    {
    }
}
