namespace Evvovik.Presentation.Export.RasterImageExport
{
    public partial class RasterImageExportModel
    {
        /// <summary>
        /// Removes the export and options views of the current session from the layout.
        /// </summary>
        private void CleanUpViews()
        {
            if (_rasterImageExportView != null)
            {
                _layoutManager.UnregisterView(_rasterImageExportView);
                _rasterImageExportView = null;
            }

            if (_exportOptionsView != null)
            {
                _layoutManager.UnregisterView(_exportOptionsView);
                _exportOptionsView = null;
            }
        }
    }
}
