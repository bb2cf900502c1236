using System;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// Builds the views of the <see cref="MediaFrameInfoWidget"/>, with the visualization info of its registration.
    /// </summary>
    public class MediaFrameInfoWidgetViewFactory : IWidgetViewFactory
    {
        private readonly WidgetVisualizationInfo _visualizationInfo;

        public MediaFrameInfoWidgetViewFactory(WidgetVisualizationInfo visualizationInfo)
        {
            _visualizationInfo = visualizationInfo;
        }

        public Type WidgetCreationType => typeof(MediaFrameInfoWidget);

        /// <summary>
        /// Null for a widget that is no media frame info widget.
        /// </summary>
        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            if (!(widgetModel is MediaFrameInfoWidget))
            {
                return null;
            }

            return new MediaFrameInfoWidgetView { ViewModel = new MediaFrameInfoWidgetViewModel<TContext>(widgetModel, _visualizationInfo) };
        }
    }
}
