namespace Evvovik.Presentation.MediaCompare.Contracts
{
    /// <summary>
    /// The compare desk view; the layout manager hands it its view model.
    /// </summary>
    public interface IMediaCompareView
    {
        IMediaCompareViewModel ViewModel { get; set; }
    }
}
