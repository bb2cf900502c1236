using System;
using System.ComponentModel;

namespace VelnoLin.Shell.Contracts.Export
{
    /// <summary>
    /// An export offered in the export overview.
    /// </summary>
    public interface IExportPlugin : INotifyPropertyChanged
    {
        string Name { get; }

        string Heading { get; }

        string Description { get; }

        Uri ExportIcon { get; }

        string ToolTip { get; }

        /// <summary>
        /// Whether the export can run now; updated by <see cref="Refresh"/>.
        /// </summary>
        bool IsEnabled { get; }

        void ShowExport();

        void Refresh();

        void CancelExport();
    }
}
