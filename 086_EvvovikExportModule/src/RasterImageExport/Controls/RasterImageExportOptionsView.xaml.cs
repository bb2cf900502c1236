/*
 * Code-behind for a dockable shell view showing the raster image export options. It binds the
 * shared configuration view model and serves the injected categorized configuration to the base
 * class.
 */
using System;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Exceptions;
using ExportResources = Evvovik.Export.Resources.Properties.Resources;

namespace Evvovik.ExportModule.RasterImageExport.Controls
{
    /// <summary>
    /// Interaktionslogik für RasterImageExportOptionsView.xaml
    /// </summary>
    [ViewSortHint("10")]
    public partial class RasterImageExportOptionsView : DockAbleView
    {
        /// <summary>
        /// Held only so the CategorizedConfiguration override can return it.
        /// </summary>
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

        public RasterImageExportOptionsView(RasterImageExportConfigViewModel viewModel, IOwsCategorizedConfiguration categorizedConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
            DataContext = viewModel;
            InitializeComponent();
        }

        protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

        /// <summary>
        /// Keeps this options panel shown while the shell is in fullscreen mode.
        /// </summary>
        public override bool RemainVisibleInFullscreenMode => true;

        public override string ViewTitle => ExportResources.Config_OptionsViewTitle;

        public override Uri PreviewUri
        {
            // Any read of PreviewUri throws, so callers must not ask this view for a preview.
            get { throw new OwsNotSupportedException("PreviewUri is not supported"); }
        }
    }
}
