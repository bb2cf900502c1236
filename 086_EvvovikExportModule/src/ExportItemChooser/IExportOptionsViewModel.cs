/*
 * Exposes read-only export settings (format, anonymize flag, error text) with change notification
 * for data binding.
 */
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.ExportModule.ExportItemChooser;

public interface IExportOptionsViewModel : INotifyPropertyChanged
{
    public CodecFileFormat SelectedExportFormat { get; }
    public bool Anonymize { get; }
    public string ExportErrors { get; }
}
