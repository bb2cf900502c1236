/*
 * Pairs one export plugin with the UI command that starts it, as one entry of the export overview
 * list. Both are fixed at construction and only exposed for binding.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Export;

namespace Evvovik.ExportModule.ExportOverview
{
    public class ExportOverviewItemViewModel : ViewModelBase
    {
        private readonly IOwsUICommand exportCommand;
        private readonly IExportPlugin exportPlugin;

        /// <summary>
        /// Takes the concrete command but stores it as the interface.
        /// </summary>
        public ExportOverviewItemViewModel(IExportPlugin exportPlugin, OwsUICommand uiCommand)
        {
            exportCommand = uiCommand;
            this.exportPlugin = exportPlugin;
        }

        public IOwsUICommand ExportCommand
        {
            get { return exportCommand; }
        }

        public IExportPlugin ExportPlugin
        {
            get { return exportPlugin; }
        }
    }
}
