namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    /// <summary>
    /// View model of the e-mail export panel; assigning the model starts loading the export items.
    /// </summary>
    public interface IEMailExportViewModel
    {
        IEMailExportModel Model { get; set; }
    }
}
