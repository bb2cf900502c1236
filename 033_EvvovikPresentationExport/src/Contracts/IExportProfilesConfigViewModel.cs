namespace Evvovik.Presentation.Export.Contracts
{
    /// <summary>
    /// View model of the export profiles settings page (the view's data context).
    /// </summary>
    public interface IExportProfilesConfigViewModel
    {
    }
}
