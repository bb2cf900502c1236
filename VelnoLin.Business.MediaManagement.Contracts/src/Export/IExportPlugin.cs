using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    /// <summary>
    /// An export target (e-mail, image files, ...) offered in the export dialog.
    /// </summary>
    public interface IExportPlugin
    {
        string Heading { get; }

        string Description { get; }

        Uri ExportIcon { get; }

        string ToolTip { get; }

        bool IsEnabled { get; }

        void ShowExport();

        void HideExport();

        void CancelExport();
    }
}
