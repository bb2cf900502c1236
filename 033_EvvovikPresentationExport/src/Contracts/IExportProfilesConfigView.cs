namespace Evvovik.Presentation.Export.Contracts
{
    /// <summary>
    /// The export profiles settings page.
    /// </summary>
    public interface IExportProfilesConfigView
    {
        IExportProfilesConfigViewModel ViewModel { get; set; }
    }
}
