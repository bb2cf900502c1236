using System;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.Widgets;

namespace Evvovik.Api.Common.V2.Internal.Widgets
{
    /// <summary>
    /// An interface to create a widget configuration
    /// </summary>
    internal interface IWidgetConfiguration
    {
        /// <summary>
        /// An identifier to identify the required configuration calling <see cref="IWidgetConfigurationRepository.GetByType"/>
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The type of the widget created by the <see cref="WidgetFactory"/>
        /// </summary>
        Type WidgetType { get; }

        /// <summary>
        /// The category the widget is grouped under.
        /// </summary>
        WidgetCategory WidgetCategory { get; }

        /// <summary>
        /// A URI to the icon of the widget.
        /// </summary>
        string IconUri { get; }

        /// <summary>
        /// The tooltip to be displayed if the widget is enabled.
        /// </summary>
        string EnabledToolTip { get; }

        /// <summary>
        /// The tool tip to be displayed if the widget is disabled.
        /// </summary>
        string DisabledToolTip { get; }

        /// <summary>
        /// The factory function to create a new widget
        /// </summary>
        Func<object> WidgetFactory { get; }

        /// <summary>
        /// A method that determines if the widget can be opened for a given widget instance (whose runtime type is that of the <see cref="WidgetType"/>) and 
        /// the given media frame <see cref="MediaFrame"/> and returns a boolean result indicating whether it is possible to do so.
        /// </summary>
        Func<object,IMediaFrame, CanExecuteResult> CanExecute { get; }

        /// <summary>
        /// An action that opens/displays a given widget with a specified media frame.
        /// </summary>
        Action<object,IMediaFrame> Execute { get; }
    }
}
