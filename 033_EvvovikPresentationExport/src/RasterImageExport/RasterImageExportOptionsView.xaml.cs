/*
 * Dockable panel for raster export options, bound to its view model, with a fixed resource title
 * and the categorized configuration supplied by its creator.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using Evvovik.Export.Resources.Properties;
using System.Windows;
using System.Windows.Controls;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    [ViewSortHint("10")]
    public partial class RasterImageExportOptionsView : DockAbleView
    {
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

        public RasterImageExportOptionsView(RasterImageExportOptionsViewModel viewModel, IOwsCategorizedConfiguration categorizedConfiguration)
        {
            DataContext = viewModel;
            InitializeComponent();
            _categorizedConfiguration = categorizedConfiguration;
        }

        public override string ViewTitle
        {
            get { return Evvovik.Export.Resources.Properties.Resources.RasterImageExportOptionsViewTitle; }
        }

        /// <summary>
        /// Exposes the injected configuration to the dockable-view base class through its protected
        /// override.
        /// </summary>
        protected override IOwsCategorizedConfiguration CategorizedConfiguration
        {
            get { return _categorizedConfiguration; }
        }
    }
}
