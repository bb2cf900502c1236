using System;
using System.Collections.Generic;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace VelnoLin.Shell.Widgets.Toolbar
{
    /// <summary>
    /// Puts the widgets its collect policy reports into the toolbar, on the UI thread.
    /// </summary>
    public class WidgetController : IWidgetController
    {
        private readonly IUIDispatcherContext _dispatcherContext;

        public WidgetController(IWidgetCollectPolicy collectPolicy, IUIDispatcherContext dispatcherContext, IToolbarModel toolbarModel)
        {
            if (collectPolicy == null)
            {
                throw new ArgumentNullException(nameof(collectPolicy));
            }

            _dispatcherContext = dispatcherContext;
            ToolbarModel = toolbarModel ?? throw new ArgumentNullException(nameof(toolbarModel));
            collectPolicy.UpdateWidgetRequiredCallback = OnUpdateWidgetRequired;
        }

        public IToolbarModel ToolbarModel { get; }

        private void OnUpdateWidgetRequired(IEnumerable<IWidgetModel> widgets, bool clear)
        {
            // The widgets replace the toolbar's widgets in any case; widgets that stay keep the
            // context the catalog just gave them.
            void Update() => ToolbarModel.SetWidgets(widgets);

            if (_dispatcherContext != null && _dispatcherContext.IsDispatchRequired)
            {
                _dispatcherContext.Invoke(Update);
            }
            else
            {
                Update();
            }
        }
    }
}
