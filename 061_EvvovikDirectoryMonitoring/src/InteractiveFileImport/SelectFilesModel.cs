using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport
{
    /// <summary>
    /// Shows the file selection in place of the current workspace and starts the import
    /// interaction with the chosen files. Registered as a singleton.
    /// </summary>
    public class SelectFilesModel : ISelectFilesModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly IImportModel _importModel;
        private LayoutableView _selectFilesView;
        private LayoutableView _previousView;

        public SelectFilesModel(ILayoutManager layoutManager, IImporterExporterLocator importerExporterLocator, IImportModel importModel)
        {
            _layoutManager = layoutManager;
            _importerExporterLocator = importerExporterLocator;
            _importModel = importModel;
        }

        /// <summary>
        /// The file dialog filter: first all files any importer reads, then each file type alone.
        /// Extensions become patterns ("*.dcm"); a plain file name (DICOMDIR) stays as it is.
        /// </summary>
        public string GetFileImportFilter()
        {
            var patterns = _importerExporterLocator.Importers
                .SelectMany(importer => importer.GetSupportedFileExtensions() ?? new List<string>())
                .Where(extension => !string.IsNullOrWhiteSpace(extension))
                .Select(extension => extension.StartsWith(".") ? "*" + extension : extension)
                .Distinct(System.StringComparer.OrdinalIgnoreCase)
                .ToList();

            var all = string.Join(";", patterns);
            return string.Join("|", new[] { $"{all}|{all}" }.Concat(patterns.Select(pattern => $"{pattern}|{pattern}")));
        }

        /// <summary>
        /// Shows the file selection; the current workspace is shown again when it is closed.
        /// </summary>
        public void OpenDialog()
        {
            _previousView = _layoutManager.CurrentWorkspace;
            _selectFilesView = _layoutManager.CreateLayoutableView<ISelectFilesView, ISelectFilesViewModel, ISelectFilesModel>(ContextCategory.GlobalWorkspace, this);
            _layoutManager.RegisterView(_selectFilesView);
        }

        /// <summary>
        /// Closes the file selection if it is shown; otherwise nothing happens.
        /// </summary>
        public void CancelDialog()
        {
            CloseSelection();
        }

        /// <summary>
        /// Closes the file selection and starts the import interaction with the chosen paths.
        /// </summary>
        public void StartImport(IEnumerable<string> selectedItems)
        {
            CloseSelection();
            _importModel.AddItems(selectedItems.ToList());
        }

        private void CloseSelection()
        {
            if (_selectFilesView == null)
            {
                return;
            }

            _layoutManager.TryUnregisterView(_selectFilesView);
            _selectFilesView = null;
            _layoutManager.TryRegisterView(_previousView);
        }
    }
}
