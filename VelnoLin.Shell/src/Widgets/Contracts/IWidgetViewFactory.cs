using System;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Builds the views of one kind of widget.
    /// </summary>
    public interface IWidgetViewFactory
    {
        /// <summary>
        /// The widget type the factory builds views for.
        /// </summary>
        Type WidgetCreationType { get; }

        IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel);
    }
}
