/*
 * Registers API media-frame widgets with the platform shell. Each registration stores a
 * FrameBasedWidgetConfiguration in the shared pool, then registers a
 * WrappingFrameBasedCommandWidget<TWidget> command widget with the toolbar and widget categories
 * translated to platform values. An optional order delegate adds an order hint for the widget's id
 * relative to the existing hints. Errors during registration are logged rather than passed to the
 * caller.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Api.Common.V2.CoreServices;
using Evvovik.Api.Common.V2.Internal.Shell;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.Settings;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.Widgets;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Api.Common.V2.Internal.Widgets
{
    class WidgetRegistrar : IWidgetRegistrar
    {
        private readonly IOwsContainer _container;
        private readonly WidgetConfigurationPool _configurationPool;
        private readonly VelnoLin.Fundamentals.Logging.Contracts.ILogger _logger;
        private readonly ISidexisWidgetOrderRule _sidexisWidgetOrderRule;

        public WidgetRegistrar(IOwsContainer container,
            ISidexisWidgetOrderRule sidexisWidgetOrderRule,
            WidgetConfigurationPool configurationPool)
        {
            _container = container;
            _sidexisWidgetOrderRule = sidexisWidgetOrderRule;
            _configurationPool = configurationPool;

           // The logger is resolved from the container with the fixed name "WidgetRegistrarV2",
           // not from this type.
           _logger = _container.Resolve<VelnoLin.Fundamentals.Logging.Contracts.ILoggerService>()
                .GetLogger("WidgetRegistrarV2");
	    }

  

        /// <summary>
        /// The typed factory, canExecute and execute delegates are wrapped in untyped lambdas that
        /// cast the widget back to TWidget; a widget of another type would fail the cast at the
        /// time it is invoked.
        /// </summary>
        public void RegisterMediaFrameWidget<TWidget>(
            string id,
            WidgetCategory widgetCategory,
            ToolbarCategory toolbarCategory,
            string iconUri,
            string enabledToolTip,
            string disabledToolTip,
            Func<TWidget> widgetFactory,
            Func<TWidget, IMediaFrame, CanExecuteResult> canExecute,
            Action<TWidget, IMediaFrame> execute,
            WidgetOrderDelegate order = null)
        {
            try
        {
                _logger.Debug($"Trying to register media frame widget with id {id} and category {widgetCategory}...");
            var configuration = new FrameBasedWidgetConfiguration(
                id,
                typeof (TWidget),
                widgetCategory,
                iconUri,
                enabledToolTip,
                disabledToolTip,
                () => widgetFactory.Invoke(),
                (widget, context) => canExecute((TWidget) widget, context),
                (widget, context) => execute((TWidget) widget, context));

            // The configuration is pooled before the container registration, so it stays in the
            // pool even if RegisterCommandWidget throws.
            _configurationPool.Add(configuration);

            // The command widget is registered by type only, with the translated categories, the
            // icon and tooltips, null for the fourth argument, and the group "DefaultGroup".
            _container.RegisterCommandWidget<WrappingFrameBasedCommandWidget<TWidget>>(
                ToOwsToolbarCategory(toolbarCategory),
                ToOwsWidgetCategory(widgetCategory),
                iconUri,
                null,
                enabledToolTip,
                disabledToolTip,
                "DefaultGroup"
                );

            // Without an order delegate the widget gets no order hint.
            if (order == null)
                return;

            // Hints are checked in the order returned, and the first one answered with
            // InsertBefore or InsertAfter decides; e.g. a hint at position 10 yields 9 or 11 for
            // this id. Any other answer moves on to the next hint, and if none matches no hint is
            // added.
            var orderHints = _sidexisWidgetOrderRule.GetOrderHints();
            foreach (var orderHint in orderHints)
            {
                var result = order.Invoke(orderHint.Item1);
                if (result == WidgetOrderHint.InsertBefore)
                {
                    _sidexisWidgetOrderRule.AddOrderHint(configuration.Id, orderHint.Item2 - 1);
                    break;
                }
                if (result == WidgetOrderHint.InsertAfter)
                {
                    _sidexisWidgetOrderRule.AddOrderHint(configuration.Id, orderHint.Item2 + 1);
                    break;
                }
            }
                _logger.Debug($"Registering media frame widget with id {id} and category {widgetCategory} succeeded...");
     }
            catch (Exception e)
            {
                // Any exception from the steps above, including a category that cannot be
                // translated, ends the registration here; steps already done, such as pooling,
                // stay in effect.
                _logger.Error($"Registering media frame widget with id {id} and category {widgetCategory} failed...", e);
            }        
      }

        /// <summary>
        /// Places the widget on the LightDesk toolbar and otherwise forwards every argument
        /// unchanged.
        /// </summary>
        public void RegisterMediaFrameWidget<TWidget>(
            string id,
            WidgetCategory widgetCategory,
            string iconUri,
            string enabledToolTip,
            string disabledToolTip,
            Func<TWidget> widgetFactory,
            Func<TWidget, IMediaFrame, CanExecuteResult> canExecute,
            Action<TWidget, IMediaFrame> execute,
            WidgetOrderDelegate order = null)
        {
            try
            {
                _logger.Debug($"Trying to register media frame widget with id {id} and category {widgetCategory} using wrapper function...");
                RegisterMediaFrameWidget(
               id,
               widgetCategory,
               ToolbarCategory.LightDesk,
               iconUri,
               enabledToolTip,
               disabledToolTip,
               widgetFactory,
               canExecute,
               execute,
               order);
                _logger.Debug($"Registering media frame widget with id {id} and category {widgetCategory} using wrapper function succeeded...");
            } catch (Exception e)
            {
                _logger.Error($"Registering media frame widget with id {id} and category {widgetCategory} using wrapper function failed...", e);
            }
        }

        /// <summary>
        /// API and platform category names differ, e.g. Analysis maps to Measurements and Info maps
        /// to Report; an unlisted value throws, and the calling method's catch logs it.
        /// </summary>
        private static WidgetCategories ToOwsWidgetCategory(WidgetCategory widgetCategory)
        {
            switch (widgetCategory)
            {
                case WidgetCategory.UserDefined:
                    return WidgetCategories.Undefined;
                case WidgetCategory.FrameManipulation:
                    return WidgetCategories.Image;
                case WidgetCategory.WorkspaceManipulation:
                    return WidgetCategories.Widget;
                case WidgetCategory.Info:
                    return WidgetCategories.Report;
                case WidgetCategory.Layout:
                    return WidgetCategories.Presentation;
                case WidgetCategory.Analysis:
                    return WidgetCategories.Measurements;
                case WidgetCategory.Printing:
                    return WidgetCategories.PrintDestination;
                default:
                    throw new ArgumentOutOfRangeException(nameof(widgetCategory), widgetCategory, null);
            }
        }

        /// <summary>
        /// All and AllExaminationWorkspaces return predefined category sequences as they are; every
        /// other case wraps a single category in a one-element array.
        /// </summary>
        private IEnumerable<IRegistrationCategory> ToOwsToolbarCategory(ToolbarCategory toolbarCategory)
        {
            switch (toolbarCategory)
            {
                case ToolbarCategory.All:
                    return ToolbarRegistrationCategory.All;
                case ToolbarCategory.AllExaminationWorkspaces:
                    return ToolbarRegistrationCategory.AllExaminationWorkspaces;
                case ToolbarCategory.Imaging3D:
                    return new [] {ToolbarRegistrationCategory.Imaging3D};
                case ToolbarCategory.LightDesk:
                    return new[] { ToolbarRegistrationCategory.LightDesk };
                case ToolbarCategory.MediaCompare:
                    return new[] {ToolbarRegistrationCategory.MediaCompare};
                case ToolbarCategory.PrintPreview:
                    return new[] {ToolbarRegistrationCategory.PrintPreview};
                default:
                    throw new ArgumentOutOfRangeException(nameof(toolbarCategory), toolbarCategory, null);
            }
        }
    }
}
