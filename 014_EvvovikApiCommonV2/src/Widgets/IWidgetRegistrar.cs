/*
 * Declares registration of a media frame widget by id and widget category. Each call supplies an
 * icon, enabled and disabled tooltips, a widget factory, a can-execute check and an execute
 * action, and both of these take the widget and the media frame.
 */
using System;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.Shell;

namespace Evvovik.Api.Common.V2.Widgets
{
    public interface IWidgetRegistrar
    {
        /// <summary>
        /// The order delegate is optional, and null is passed when the caller omits it.
        /// </summary>
        void RegisterMediaFrameWidget<TWidget>(
            String id,
            WidgetCategory widgetCategory,
            String iconUri,
            String enabledToolTip,
            String disabledToolTip,
            Func<TWidget> widgetFactory,
            Func<TWidget, IMediaFrame, CanExecuteResult> canExecute,
            Action<TWidget, IMediaFrame> execute,
            WidgetOrderDelegate order = null);

        /// <summary>
        /// Same as the overload above, but adds a required toolbar category.
        /// </summary>
        void RegisterMediaFrameWidget<TWidget>(
            String id,
            WidgetCategory widgetCategory,
            ToolbarCategory toolbarCategory,
            String iconUri,
            String enabledToolTip,
            String disabledToolTip,
            Func<TWidget> widgetFactory,
            Func<TWidget, IMediaFrame, CanExecuteResult> canExecute,
            Action<TWidget, IMediaFrame> execute,
            WidgetOrderDelegate order = null);
    }
}
