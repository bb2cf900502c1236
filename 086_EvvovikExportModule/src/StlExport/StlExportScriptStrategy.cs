/*
 * Supplies the STL-specific steps of an export script. When a target file is already in the way,
 * it asks the user through the shell dialog service whether to overwrite or skip. For each item,
 * it writes the item's case model as STL into the given file stream, binary or ASCII according to
 * the config view model's selection.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.ExportModule.ExportItemChooser;
using Evvovik.ExportModule.Util;
using Evvovik.MediaImExport.FileExport;
using System.IO;

namespace Evvovik.ExportModule.StlExport
{
    internal class StlExportScriptStrategy : IExportScriptStrategy
    {
        private readonly StlExportConfigViewModel _localConfig;
        private readonly IDialogService _dialogService;

        internal StlExportScriptStrategy(StlExportConfigViewModel localConfig, IDialogService dialogService)
        {
            _dialogService = dialogService;
            _localConfig = localConfig;
        }

        bool IExportScriptStrategy.ShouldSkip(string exportFilePath)
        {
            return ValidationHelpers.ShouldSkip(exportFilePath, _dialogService);
        }

        /// <summary>
        /// No text is put before error messages for this format.
        /// </summary>
        string IExportScriptStrategy.ErrorPrefix => "";

        void IExportScriptStrategy.WriteToStream(IRasterImageExportItem exportItem, FileStream outputStream)
        {
            var viewInfo = exportItem.ExportableImageViewInfo;
            var caseModel = viewInfo.MediaBase as ICadCamCaseModel;
            StlWriter.WriteStlToStream(outputStream, caseModel, _localConfig.IsBinaryStlSelected);
        }
    }
}
