namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    /// <summary>
    /// The e-mail export options (anonymization).
    /// </summary>
    public interface IEMailExportOptionsView
    {
        IEMailExportOptionsViewModel ViewModel { get; set; }
    }
}
