namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    /// <summary>
    /// View model of the e-mail export settings page.
    /// </summary>
    public interface IEMailExportConfigViewModel
    {
        IEMailExportConfigModel Model { get; set; }
    }
}
