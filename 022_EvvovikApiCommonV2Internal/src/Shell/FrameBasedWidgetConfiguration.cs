/*
 * Describes one frame-based widget: its id, type, category, icon, tooltips and three delegates.
 * WidgetFactory creates the widget instance. CanExecute and Execute each receive that instance
 * together with the API view of a media frame. One configuration therefore carries both the
 * metadata and the behaviour that a wrapping command widget calls. Every value is set once in the
 * constructor and exposed through get-only properties.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Api.Common.V2.Internal.Widgets;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.Widgets;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class FrameBasedWidgetConfiguration : IWidgetConfiguration
    {
        public FrameBasedWidgetConfiguration(string id,
                                             Type widgetType,
                                             WidgetCategory widgetCategory,
                                             string iconUri,
                                             string enabledToolTip,
                                             string disabledToolTip,
                                             Func<object> widgetFactory,
                                             Func<object, IMediaFrame, CanExecuteResult> canExecute,
                                             Action<object, IMediaFrame> execute)
        {
            Id = id;
            // WrappingFrameBasedCommandWidget uses WidgetType to pick this configuration from the
            // pool. That lookup succeeds only if the pool holds exactly one frame-based
            // configuration for the type.
            WidgetType = widgetType;
            WidgetCategory = widgetCategory;
            IconUri = iconUri;
            EnabledToolTip = enabledToolTip;
            DisabledToolTip = disabledToolTip;
            WidgetFactory = widgetFactory;
            CanExecute = canExecute;
            Execute = execute;
        }

        #region Implementation of IWidgetConfiguration

        public string Id { get; }
        public Type WidgetType { get; }
        public WidgetCategory WidgetCategory { get; }
        public string IconUri { get; }
        public string EnabledToolTip { get; }
        public string DisabledToolTip { get; }
        public Func<object> WidgetFactory { get; }
        public Func<object, IMediaFrame, CanExecuteResult> CanExecute { get; }
        public Action<object, IMediaFrame> Execute { get; }

        #endregion Implementation of IWidgetConfiguration
    }
}
