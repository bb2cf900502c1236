namespace Evvovik.Presentation.Export.EMailExport
{
    public partial class EMailExportModel
    {
        /// <summary>
        /// Removes the e-mail export views from the layout; with navigateBack the export list view
        /// is shown again.
        /// </summary>
        private void EndInteraction(bool navigateBack)
        {
            if (_emailExportView != null)
            {
                _layoutManager.UnregisterView(_emailExportView);
                _emailExportView = null;
            }

            if (_exportOptionsView != null)
            {
                _layoutManager.UnregisterView(_exportOptionsView);
                _exportOptionsView = null;
            }

            if (navigateBack)
            {
                _exportModel.ShowExportView();
            }
        }
    }
}
