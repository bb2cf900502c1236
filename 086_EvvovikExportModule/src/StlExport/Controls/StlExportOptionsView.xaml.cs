/*
 * Dockable options panel for STL export, bound to the shared config view model. It hands the
 * injected categorized configuration to the DockAbleView base through the overridden property. It
 * stays visible in fullscreen mode and takes its title from resources.
 */
using Evvovik.Export.Resources.Properties;
using Evvovik.ExportModule.ExportOverview;
using Evvovik.ExportModule.StlExport;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Exceptions;
using System;
using System.Windows.Controls;

namespace Evvovik.ExportModule.StlExport.Controls
{
    [ViewSortHint("10")]
    public partial class StlExportOptionsView : DockAbleView
    {
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

        public StlExportOptionsView(StlExportConfigViewModel viewModel, IOwsCategorizedConfiguration categorizedConfiguration)
        {
            _categorizedConfiguration = categorizedConfiguration;
            DataContext = viewModel;
            InitializeComponent();
        }

        protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

        public override bool RemainVisibleInFullscreenMode => true;

        public override string ViewTitle => Resources.Config_OptionsViewTitle;

        /// <summary>
        /// Any read of PreviewUri throws OwsNotSupportedException, so callers must not ask this
        /// view for a preview.
        /// </summary>
        public override Uri PreviewUri => throw new OwsNotSupportedException("PreviewUri is not supported");
    }
}
