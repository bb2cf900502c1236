/*
 * Builds the object browser widget's view for a widget model by handing the model to an injected
 * ViewCachingStrategy. Create casts the incoming model to ObjectBrowserWidget and asserts the
 * result before asking the strategy for a view.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    public class ObjectBrowserWidgetViewFactory : IWidgetViewFactory
    {
        #region Constructors

        public ObjectBrowserWidgetViewFactory(ViewCachingStrategy viewCachingStrategy)
        {
            this._viewCachingStrategy = viewCachingStrategy;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reports ObjectBrowserWidget as the model type this factory creates views for.
        /// </summary>
        public Type WidgetCreationType => typeof(ObjectBrowserWidget);

        #endregion

        #region Interface IWidgetViewFactory

        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            var objectBrowserWidgetModel = widgetModel as ObjectBrowserWidget;
            // A model of any other type becomes null through the as-cast and is checked here
            // before it reaches the strategy.
            Assertion.NotNull(objectBrowserWidgetModel, () => objectBrowserWidgetModel);
            // Whether an existing view is reused or a new one is built is decided by the strategy,
            // not here.
            return this._viewCachingStrategy.GetViewForCurrentContext(objectBrowserWidgetModel);
        }

        #endregion

        #region Fields

        private readonly ViewCachingStrategy _viewCachingStrategy;

        #endregion
    }
}
