using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Evvovik.Export.Resources.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Evvovik.ExportModule.Util
{
    /// <summary>
    /// Helper methods for validating export directories and asking dialogs.
    /// </summary>
    internal class ValidationHelpers
    {
        /// <summary>
        /// Validates that the export directory is specified, exists and is writable.
        /// </summary>
        /// <param name="exportDirectory">Export directory.</param>
        /// <returns>Error text. <c>null</c> of no error exists.</returns>
        internal static string ValidateExportDirectory(string exportDirectory)
        {
            // Checks run in order and only the first failure is reported.
            if (string.IsNullOrEmpty(exportDirectory))
            {
                return Resources.Config_ExportDirectoryWarning_NotSpecified;
            }
            
            if (!Directory.Exists(exportDirectory))
            {
                return Resources.Config_ExportDirectoryWarning_DoesNotExist;
            }

            // This is checked only once the directory is known to exist, so an unwritable folder
            // and a missing folder each get their own message.
            if (!exportDirectory.HasWritePermissionOnDirectory())
            {
                return Resources.Config_ExportDirectoryWarning_NotAccessible;
            }


            return null;
        }

        /// <summary>
        /// Opens a dialog to select the export directory.
        /// </summary>
        /// <param name="exportDirectory">Current export directory.</param>
        /// <returns>Chosen export directory.</returns>
        internal static string ChooseExportDirectory(string exportDirectory)
        {
            var folderBrowserDialog = new FolderBrowserDialog { ShowNewFolderButton = true };

            // The dialog starts in the current directory only if it still exists; otherwise it
            // starts at the Computer folder.
            folderBrowserDialog.SelectedPath = !string.IsNullOrEmpty(exportDirectory) && Directory.Exists(exportDirectory)
                ? exportDirectory
                : Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);

            var dialogResult = folderBrowserDialog.ShowDialog();
            // Cancelling the dialog, or confirming with an empty selection, keeps the previous
            // directory, so callers always get back either a chosen folder or their own input.
            return dialogResult == DialogResult.OK && !string.IsNullOrEmpty(folderBrowserDialog.SelectedPath) ? folderBrowserDialog.SelectedPath : exportDirectory;
        }

        /// <summary>
        /// Checks if export should be skipped.
        /// </summary>
        /// <param name="exportFilePath">Export destination.</param>
        /// <param name="dialogService">The shell dialog service.</param>
        /// <returns><c>true</c> if the user chose to skip the file.</returns>
        internal static bool ShouldSkip(string exportFilePath, IDialogService dialogService)
        {
            var optionOk = new Option(Resources.Dialog_PathBlocked_OptionOverwrite, new Uri(@"pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply_active.png"), true);
            // This option is built with an extra flag set, unlike the overwrite option.
            var optionCancel = new Option(Resources.Dialog_PathBlocked_OptionSkip, new Uri(@"pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconClose.png"), false, true);

            // The message shows the blocked path. Only an explicit choice of the skip option
            // counts as skipping; any other result, including the overwrite option, leads to
            // overwriting.
            var dialogResult = dialogService.ShowOptionsDialog(new OptionsDialogData(ApplicationInfo.Product, string.Format(Resources.Dialog_PathBlocked_Question, exportFilePath), new List<Option> { optionOk, optionCancel }));
            return dialogResult == optionCancel;
        }
    }
}
