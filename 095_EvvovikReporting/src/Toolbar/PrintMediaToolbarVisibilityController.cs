using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Contracts.Layout;

namespace Evvovik.Reporting.Toolbar
{
    /// <summary>
    /// Kontrolliert die Sichtbarkeit aller Toolbar-Items in der Reporting-Toolbar.
    /// </summary>
    public class PrintMediaToolbarVisibilityController : ToolbarVisibilityController<PrintMediaView, IToolbarView>
    {
        /// <summary>
        /// Erstellt ein neues <see cref="PrintMediaToolbarVisibilityController"/>.
        /// </summary>
        public PrintMediaToolbarVisibilityController(IToolbarModel toolbarModel, IOwsEventAggregator eventAggregator, ILayoutManager layoutManager)
            : base(ContextCategory.ReportingProcedure, toolbarModel, eventAggregator, layoutManager)
        {
        }
    }
}
