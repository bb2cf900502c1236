namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    /// <summary>
    /// The e-mail export panel.
    /// </summary>
    public interface IEMailExportView
    {
        IEMailExportViewModel ViewModel { get; set; }
    }
}
