/*
 * Shared export settings with change notification: the chosen file format, read-only here, and a
 * settable anonymize flag.
 */
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.Presentation.Export.Contracts
{
    public interface IExportOptions : INotifyPropertyChanged
    {
        CodecFileFormat ExportFormat { get; }
        bool Anonymize { get; set; }
    }
}
