/*
 * Exposes the shared raster export model's directory and anonymize flag to the options panel,
 * forwarding every read and write straight to the model. Model changes are relayed as this view
 * model's own notifications, so bindings refresh even when the model changes elsewhere, for
 * example on a settings reload. Validation through IDataErrorInfo covers only the directory, and a
 * command opens a folder browser to choose it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Evvovik.Export.Resources.Properties;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public class RasterImageExportOptionsViewModel : ViewModelBase, IDataErrorInfo
    {
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly IRasterImageExportModel _rasterImageExportModel;

        public RasterImageExportOptionsViewModel(IRasterImageExportModel model, INotifyPropertyChangedListener notifyPropertyChangedListener)
        {
            _rasterImageExportModel = model;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            ChooseExportDirectoryCommand = new OwsUICommand(ChooseExportDirectory);
            // Writes from the view go to the model, which raises its own change; these listeners
            // echo that back here, so the panel refreshes on both UI edits and model-side updates.
            _notifyPropertyChangedListener.Attach(_rasterImageExportModel, i => i.ExportDirectory, () => RaisePropertyChanged(() => ExportDirectory));
            _notifyPropertyChangedListener.Attach(_rasterImageExportModel, i => i.Anonymize, () => RaisePropertyChanged(() => Anonymize));
        }

        public IOwsUICommand ChooseExportDirectoryCommand { get; private set; }

        public string ExportDirectory
        {
            get { return _rasterImageExportModel.ExportDirectory; }
            set { _rasterImageExportModel.ExportDirectory = value; }
        }

        public bool Anonymize
        {
            get { return _rasterImageExportModel.Anonymize; }
            set { _rasterImageExportModel.Anonymize = value; }
        }

        public string Error
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// An empty string means valid, and every column except ExportDirectory is always valid.
        /// Access is probed by reading the directory's access control, a different check from the
        /// model's write-permission test that gates the Export button.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "ExportDirectory")
                {
                    if (string.IsNullOrEmpty(ExportDirectory))
                    {
                        return Resources.ExportDirectoryNotSpecified;
                    }
                    if (!Directory.Exists(ExportDirectory))
                    {
                        return Resources.ExportDirectoryNotExists;
                    }
                    try
                    {
                        Directory.GetAccessControl(ExportDirectory);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return Resources.NoAccessRightsToExportDirectory;
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // Covers a folder removed between the Exists check and the access probe.
                        return Resources.ExportDirectoryNotExists;
                    }
                }
                return string.Empty;
            }
        }

        private void ChooseExportDirectory()
        {
            // The browser opens on the current directory when it exists, otherwise on the My
            // Computer special folder.
            string startDirectory = !string.IsNullOrEmpty(ExportDirectory) && Directory.Exists(ExportDirectory)
                ? ExportDirectory
                : Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);

            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog
            {
                Description = Resources.ChooseExportFolderMessage,
                ShowNewFolderButton = true,
                SelectedPath = startDirectory
            };

            // A cancelled dialog or an empty selection leaves the directory as it was.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
            {
                ExportDirectory = folderBrowserDialog.SelectedPath;
            }
        }
    }
}
