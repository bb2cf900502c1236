/*
 * Backs the 2D image export settings page and adds that page to the output settings section as
 * soon as it is constructed. Its properties pass straight through to the config model, mark the
 * page modified and raise notifications, and the page's save and reset callbacks write or reload
 * the model's configuration. Validation through IDataErrorInfo checks only ExportDirectory and
 * copies each result into the page's ValidationError, so the settings framework sees the same
 * message the binding shows. A folder-browser command fills ExportDirectory through its setter, so
 * the chosen path is marked modified and validated like typed input.
 */
using System;
using System.ComponentModel;
using System.IO;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Types;
using Evvovik.Export.Resources.Properties;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using Forms = System.Windows.Forms;

namespace Evvovik.Presentation.Export.RasterImageExport
{

    public class RasterImageExportConfigViewModel : NotifyPropertyChangedBase, IDataErrorInfo
    {
        private const string SETTINGS_CATEGORY = "RasterImageExportCategory";

        private readonly IRasterImageExportConfigModel _rasterImageExportConfigModel;
        private readonly Content _content;

        public RasterImageExportConfigViewModel(IRasterImageExportConfigModel rasterImageExportConfigModel, ISettingsManager settingsManager)
        {
            _rasterImageExportConfigModel = rasterImageExportConfigModel;

            SelectFolderCommand = new OwsUICommand(SelectFolderDialog);
            // The view receives this very instance, so every view built for the page shares one
            // view model and its state.
            _content = new Content(() => new RasterImageExportConfigView(this),
                settings =>
                {
                    _rasterImageExportConfigModel.SaveConfiguration();
                },
                settings =>
                {
                    _rasterImageExportConfigModel.LoadConfiguration();
                });

            // Constructing this view model registers the page, so the output section has to exist
            // by then; the module creates it in pre-initialization and resolves this view model at
            // start-up.
            settingsManager.GetSection("UiWorkspaceSelect_Output").AddCategory(SETTINGS_CATEGORY, Resources.SettingsImage2DTitle, 50, _content);
        }

        public bool IncludeRawdataFor2D
        {
            get { return _rasterImageExportConfigModel.IncludeRawdataFor2D; }
            set
            {
                _rasterImageExportConfigModel.IncludeRawdataFor2D = value;
                _content.IsModified = true;
                RaisePropertyChanged("IncludeRawdataFor2D");
            }
        }

        public string ExportDirectory
        {
            get { return _rasterImageExportConfigModel.ExportDirectory; }
            set
            {
                _rasterImageExportConfigModel.ExportDirectory = value;
                _content.IsModified = true;
                RaisePropertyChanged("ExportDirectory");
            }
        }

        public OutputProfile SelectedDefaultProfile
        {
            get { return _rasterImageExportConfigModel.DefaultOutputProfile; }
            set
            {
                _rasterImageExportConfigModel.DefaultOutputProfile = value;
                _content.IsModified = true;
                RaisePropertyChanged("SelectedDefaultProfile");
            }
        }

        public IOwsUICommand SelectFolderCommand { get; private set; }

        #region IDataErrorInfo Members

        public string Error
        {
            // The object-level error is always empty; all messages are reported per property.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                // Any other column name is reported valid and resets ValidationError to empty.
                if (columnName == "ExportDirectory")
                {
                    // The checks run in order, empty path, then missing directory, then unreadable
                    // access control, and the first failure is the one reported.
                    if (string.IsNullOrEmpty(ExportDirectory))
                    {
                        _content.ValidationError = Resources.ExportDirectoryNotSpecified;
                        return Resources.ExportDirectoryNotSpecified;
                    }

                    if (!Directory.Exists(ExportDirectory))
                    {
                        _content.ValidationError = Resources.ExportDirectoryNotExists;
                        return Resources.ExportDirectoryNotExists;
                    }
                    try
                    {
                        // Only the exception matters: reading the ACL throws
                        // UnauthorizedAccessException without rights, and the returned security
                        // object is discarded.
                        Directory.GetAccessControl(ExportDirectory);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        _content.ValidationError = Resources.NoAccessRightsToExportDirectory;
                        return Resources.NoAccessRightsToExportDirectory;
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // The directory can vanish between the Exists check and this call, so a
                        // not-found error maps to the same message as a missing directory.
                        _content.ValidationError = Resources.ExportDirectoryNotExists;
                        return Resources.ExportDirectoryNotExists;
                    }
                }

                _content.ValidationError = string.Empty;
                return string.Empty;
            }
        }

        #endregion

        private void SelectFolderDialog()
        {
            Forms.FolderBrowserDialog folderBrowserDlg = new Forms.FolderBrowserDialog
            {
                Description = Resources.FolderBrowserDialogDescription,
                ShowNewFolderButton = true,
                SelectedPath = !string.IsNullOrEmpty(ExportDirectory) && Directory.Exists(ExportDirectory)
                                    ? ExportDirectory : Environment.GetFolderPath(Environment.SpecialFolder.MyComputer)
            };

            // Cancel or an empty selection leaves ExportDirectory untouched, so the page is not
            // marked modified.
            if (folderBrowserDlg.ShowDialog() != Forms.DialogResult.OK || string.IsNullOrEmpty(folderBrowserDlg.SelectedPath))
            {
                return;
            }

            // Assigning through the property marks the page modified and raises the notification
            // that triggers validation again.
            ExportDirectory = folderBrowserDlg.SelectedPath;
        }
    }
}
