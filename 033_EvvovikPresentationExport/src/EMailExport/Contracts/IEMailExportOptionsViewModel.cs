namespace Evvovik.Presentation.Export.EMailExport.Contracts
{
    /// <summary>
    /// View model of the e-mail export options; Anonymize reads and writes the model's flag.
    /// </summary>
    public interface IEMailExportOptionsViewModel
    {
        IEMailExportModel Model { get; set; }

        bool Anonymize { get; set; }
    }
}
