/*
 * Registers a toolbar model, visibility controller, collect policy and widget controller in the
 * container under keys built from type full names. It returns an action that resolves both
 * controllers.
 */
using System;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;
using VelnoLin.Shell.Widgets.Toolbar;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.Widget
{
    public static class IOwsContainerExtensions
    {
        public static Action<IOwsContainer> RegisterToolbar<TToolBarView, TVisisbilityController, TCollectPolicy>(
            this IOwsContainer container, string toolbarName)
            where TVisisbilityController : IToolbarVisibilityController where TCollectPolicy : IWidgetCollectPolicy
        {
            var toolbarKey = typeof(TToolBarView).FullName;
            // Prefixing with the toolbar key keeps policy registrations for different toolbars
            // separate even when they share a policy type.
            var collectPolicyKey = toolbarKey + typeof(TCollectPolicy).FullName;
            var visibilityControllerName = toolbarKey + typeof(TVisisbilityController).FullName;

            container.RegisterSingletonInstance<IToolbarModel, ToolbarModel>(toolbarKey);
            // Resolving right away sets the name on the singleton model that the controllers below
            // receive.
            container.Resolve<IToolbarModel>(toolbarKey).Name = toolbarName;
            container.RegisterSingletonInstance<IToolbarVisibilityController, TVisisbilityController>(
                visibilityControllerName, new OwsInjectionConstructor(container.Resolve<IToolbarModel>(toolbarKey),
                    typeof(IOwsEventAggregator), typeof(ILayoutManager)));
            container.RegisterSingletonInstance<IWidgetCollectPolicy, TCollectPolicy>(collectPolicyKey);
            // The widget controller reuses the visibility controller's name; it registers under a
            // different interface, so the two entries stay distinct.
            container.RegisterSingletonInstance<IWidgetController, WidgetController>(visibilityControllerName,
                new OwsInjectionConstructor(container.Resolve<IWidgetCollectPolicy>(collectPolicyKey),
                    typeof(VelnoLin.Tools.Extensions.Threading.Contracts.IUIDispatcherContext),
                    container.Resolve<IToolbarModel>(toolbarKey)));

            // Calling the returned action resolves both singletons and so creates them at that
            // point.
            return c =>
            {
                c.Resolve<IToolbarVisibilityController>(visibilityControllerName);
                c.Resolve<IWidgetController>(visibilityControllerName);
            };
        }
    }
}
