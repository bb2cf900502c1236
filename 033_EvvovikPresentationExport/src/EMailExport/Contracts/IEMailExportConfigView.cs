namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    /// <summary>
    /// The e-mail export settings page.
    /// </summary>
    public interface IEMailExportConfigView
    {
        IEMailExportConfigViewModel ViewModel { get; set; }
    }
}
