using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Shell.Widgets.Extensions
{
    /// <summary>
    /// Registers widgets with the widget catalog of the container (created on first use), so the
    /// toolbars can list them.
    /// </summary>
    public static class WidgetRegistrationExtensions
    {
        /// <summary>
        /// Used when a caller names no toolbar group.
        /// </summary>
        public const string DefaultGroupName = "DefaultGroup";

        /// <summary>
        /// One static lock for all containers. Catalog creation, view factory creation and widget
        /// creation are serialized across the whole process.
        /// </summary>
        private static readonly object Sync = new object();

        #region Command widgets

        /// <summary>
        /// The parameter names differ between overloads (ToolTip here, Tooltip in the next one), so
        /// named arguments must match the overload they target.
        /// </summary>
        public static WidgetRegistration RegisterCommandWidget<TWidget>(this IOwsContainer container, IEnumerable<IRegistrationCategory> registrationCategories,
            WidgetCategories widgetCategory, string icon, string disclosureIcon = null, string ToolTip = null, string DisabledToolTip = null,
            string preferredToolbarGroupName = DefaultGroupName)
        {
            return container.Register(typeof(TWidget), null, registrationCategories, new WidgetCategoryModel { Type = widgetCategory },
                CreateVisualizationInfo(icon, disclosureIcon, ToolTip, DisabledToolTip, false, preferredToolbarGroupName, false));
        }

        /// <summary>
        /// The only overload that sets isForeground; every other overload passes false.
        /// </summary>
        public static WidgetRegistration RegisterCommandWidget<TWidget>(this IOwsContainer container, IEnumerable<IRegistrationCategory> RegistrationCategory,
            WidgetCategories WidgetCategory, string Icon, string DisclosureIcon, string Tooltip, string TooltipOnDisabled, bool isForeground,
            string preferredToolbarGroupName = DefaultGroupName)
        {
            return container.Register(typeof(TWidget), null, RegistrationCategory, new WidgetCategoryModel { Type = WidgetCategory },
                CreateVisualizationInfo(Icon, DisclosureIcon, Tooltip, TooltipOnDisabled, isForeground, preferredToolbarGroupName, false));
        }

        /// <summary>
        /// The single category is wrapped in a one-element array; otherwise the same as the
        /// overload above.
        /// </summary>
        public static WidgetRegistration RegisterCommandWidget<TWidget>(this IOwsContainer container, IRegistrationCategory registrationCategory,
            WidgetCategories widgetCategory, string icon, string disclosureIcon = null, string ToolTip = null, string DisabledToolTip = null,
            string preferredToolbarGroupName = DefaultGroupName)
        {
            return container.RegisterCommandWidget<TWidget>(new[] { registrationCategory }, widgetCategory, icon, disclosureIcon, ToolTip, DisabledToolTip,
                preferredToolbarGroupName);
        }

        public static WidgetRegistration RegisterCommandWidget<TWidget, TViewFactory>(this IOwsContainer container,
            IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string icon, string disclosureIcon = null,
            string ToolTip = null, string DisabledToolTip = null, string preferredToolbarGroupName = DefaultGroupName)
            where TViewFactory : IWidgetViewFactory
        {
            // The widget gets its own view factory type instead of the button factory.
            return container.Register(typeof(TWidget), typeof(TViewFactory), registrationCategories, new WidgetCategoryModel { Type = widgetCategory },
                CreateVisualizationInfo(icon, disclosureIcon, ToolTip, DisabledToolTip, false, preferredToolbarGroupName, false));
        }

        public static WidgetRegistration RegisterCommandWidget<TWidget, TViewFactory>(this IOwsContainer container, IRegistrationCategory registrationCategory,
            WidgetCategories widgetCategory, string icon, string disclosureIcon = null, string ToolTip = null, string DisabledToolTip = null,
            string preferredToolbarGroupName = DefaultGroupName)
            where TViewFactory : IWidgetViewFactory
        {
            return container.RegisterCommandWidget<TWidget, TViewFactory>(new[] { registrationCategory }, widgetCategory, icon, disclosureIcon, ToolTip,
                DisabledToolTip, preferredToolbarGroupName);
        }

        #endregion

        #region Toggle command widgets

        public static WidgetRegistration RegisterToggleCommandWidget<TWidget>(this IOwsContainer container, IEnumerable<IRegistrationCategory> registrationCategories,
            WidgetCategories widgetCategory, string icon, string disclosureIcon = null, string ToolTip = null, string DisabledToolTip = null,
            string preferredToolbarGroupName = DefaultGroupName)
        {
            // Same as the command overloads, except that isToggle is passed as true.
            return container.Register(typeof(TWidget), null, registrationCategories, new WidgetCategoryModel { Type = widgetCategory },
                CreateVisualizationInfo(icon, disclosureIcon, ToolTip, DisabledToolTip, false, preferredToolbarGroupName, true));
        }

        public static WidgetRegistration RegisterToggleCommandWidget<TWidget>(this IOwsContainer container, IRegistrationCategory registrationCategory,
            WidgetCategories widgetCategory, string icon, string disclosureIcon = null, string ToolTip = null, string DisabledToolTip = null,
            string preferredToolbarGroupName = DefaultGroupName)
        {
            return container.RegisterToggleCommandWidget<TWidget>(new[] { registrationCategory }, widgetCategory, icon, disclosureIcon, ToolTip,
                DisabledToolTip, preferredToolbarGroupName);
        }

        /// <summary>
        /// Registers a toggle widget in a category named by the module.
        /// </summary>
        public static WidgetRegistration RegisterToggleCommandWidget<TWidget>(this IOwsContainer container, IRegistrationCategory registrationCategory,
            string categoryDisplayName, string icon, string disclosureIcon = null, string ToolTip = null, string DisabledToolTip = null,
            string preferredToolbarGroupName = DefaultGroupName)
        {
            // The category is given by display name only; the model's Type is left unset.
            return container.Register(typeof(TWidget), null, new[] { registrationCategory }, new WidgetCategoryModel { DisplayName = categoryDisplayName },
                CreateVisualizationInfo(icon, disclosureIcon, ToolTip, DisabledToolTip, false, preferredToolbarGroupName, true));
        }

        #endregion

        /// <summary>
        /// Registers a widget with its own view factory in a category named by the module.
        /// </summary>
        public static WidgetRegistration RegisterWidget<TWidget, TViewFactory>(this IOwsContainer container, IRegistrationCategory registrationCategory,
            string categoryDisplayName, WidgetPresentationSize presentationSize)
            where TViewFactory : IWidgetViewFactory
        {
            // Category is set here so Register does not replace it with the ToString() fallback.
            var visualizationInfo = new WidgetVisualizationInfo
            {
                Category = new WidgetCategoryViewModel { DisplayName = categoryDisplayName },
                PresentationSize = presentationSize,
                Name = typeof(TWidget).Name
            };
            return container.Register(typeof(TWidget), typeof(TViewFactory), new[] { registrationCategory },
                new WidgetCategoryModel { DisplayName = categoryDisplayName }, visualizationInfo);
        }

        /// <summary>
        /// Registers a widget with its own view factory in a predefined widget category (toolbar slot).
        /// </summary>
        public static WidgetRegistration RegisterWidget<TWidget, TViewFactory>(this IOwsContainer container, IEnumerable<IRegistrationCategory> registrationCategories,
            WidgetCategories widgetCategory, WidgetPresentationSize presentationSize)
            where TViewFactory : IWidgetViewFactory
        {
            // A plain WidgetVisualizationInfo, so CreateViewFactory registers no
            // CommandWidgetVisualizationInfo for this widget. Category stays null, so Register
            // fills it in.
            var visualizationInfo = new WidgetVisualizationInfo
            {
                PresentationSize = presentationSize,
                Name = typeof(TWidget).Name
            };
            return container.Register(typeof(TWidget), typeof(TViewFactory), registrationCategories,
                new WidgetCategoryModel { Type = widgetCategory }, visualizationInfo);
        }

        /// <summary>
        /// The widget catalog of the container; created and registered (with the toolbar view model)
        /// on first use.
        /// </summary>
        public static WidgetCatalog GetWidgetCatalog(this IOwsContainer container)
        {
            // Check and register happen under the lock, so two threads cannot each create a
            // catalog for the same container.
            lock (Sync)
            {
                if (container.IsTypeRegistered<WidgetCatalog>())
                {
                    return container.Resolve<WidgetCatalog>();
                }

                // The catalog's widget factory captures this container; all widgets of the catalog
                // are resolved from it.
                var catalog = new WidgetCatalog(registration => CreateWidget(container, registration));
                container.RegisterSingletonInstance<WidgetCatalog>(catalog);
                container.RegisterSingletonInstance<IWidgetCatalog>(catalog);
                // Registered only when the catalog is created here. A WidgetCatalog registered by
                // other means first skips this.
                container.Register<IToolbarViewModel, Toolbar.ToolbarViewModel>();
                return catalog;
            }
        }

        /// <summary>
        /// Builds the view factory of a registration: its own one, or the button view factory for
        /// command widgets. The factory's constructor gets the registration's visualization info.
        /// </summary>
        public static IWidgetViewFactory CreateViewFactory(this IOwsContainer container, WidgetRegistration registration)
        {
            lock (Sync)
            {
                var visualizationInfo = registration.VisualizationInfo;
                // Registered as a singleton just before the factory is resolved, so the factory's
                // constructor receives this registration's info. The lock keeps another
                // registration from replacing it in between. The instance stays registered, so a
                // later resolve outside this method gets the last one.
                container.RegisterSingletonInstance<WidgetVisualizationInfo>(visualizationInfo);
                if (visualizationInfo is CommandWidgetVisualizationInfo commandVisualizationInfo)
                {
                    // Only command infos are registered under this type; a factory that asks for
                    // it gets whichever command info was registered last.
                    container.RegisterSingletonInstance<CommandWidgetVisualizationInfo>(commandVisualizationInfo);
                }

                if (registration.ViewFactoryType != null)
                {
                    return (IWidgetViewFactory)container.Resolve(registration.ViewFactoryType);
                }

                // For a registration that is not a command widget, the cast gives null and the
                // view model uses defaults.
                return new ButtonWidget.CommandWidgetViewFactory(registration.WidgetType, visualizationInfo as CommandWidgetVisualizationInfo);
            }
        }

        private static WidgetRegistration Register(this IOwsContainer container, Type widgetType, Type viewFactoryType,
            IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategoryModel category, WidgetVisualizationInfo visualizationInfo)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            // The type's simple name, e.g. "ZoomWidget". CreateWidget passes this name as the
            // widget's id, so two registrations without a name but with the same type name share
            // an id.
            if (visualizationInfo.Name == null)
            {
                visualizationInfo.Name = widgetType.Name;
            }

            if (visualizationInfo.Category == null)
            {
                // Ensures Category is never null after registration.
                visualizationInfo.Category = new WidgetCategoryViewModel { DisplayName = category.ToString() };
            }

            var registration = new WidgetRegistration(widgetType, registrationCategories, category, visualizationInfo, viewFactoryType);
            // The first registration in a container creates the catalog.
            container.GetWidgetCatalog().Add(registration);
            return registration;
        }

        /// <summary>
        /// The widget's constructor gets the registration's category model, and its <c>string id</c> the widget's id (the
        /// name its registration carries).
        /// </summary>
        private static IWidgetModel CreateWidget(IOwsContainer container, WidgetRegistration registration)
        {
            lock (Sync)
            {
                // Same pattern as in CreateViewFactory: the category model is registered right
                // before the resolve, so the constructor gets this widget's category.
                container.RegisterSingletonInstance<WidgetCategoryModel>(registration.Category);
                // Only a public constructor with a string parameter named exactly "id" gets an
                // override. Renaming that parameter silently drops the id injection.
                var constructor = registration.WidgetType.GetConstructors().FirstOrDefault(c => c.GetParameters().Any(IsId));
                if (constructor != null)
                {
                    // The id parameter gets the name; every other parameter is resolved by its
                    // type. Example: (WidgetCategoryModel category, string id) with the name
                    // "ZoomWidget" becomes [typeof(WidgetCategoryModel), "ZoomWidget"].
                    container.RegisterType(null, registration.WidgetType, null, new OwsInjectionConstructor(constructor.GetParameters()
                        .Select(p => IsId(p) ? registration.VisualizationInfo.Name : (object)p.ParameterType).ToArray()));
                }

                return (IWidgetModel)container.Resolve(registration.WidgetType);
            }
        }

        /// <summary>
        /// Both the type and the name must match; a parameter "Id" or "widgetId" does not count.
        /// </summary>
        private static bool IsId(ParameterInfo parameter) => parameter.ParameterType == typeof(string) && parameter.Name == "id";

        private static CommandWidgetVisualizationInfo CreateVisualizationInfo(string icon, string disclosureIcon, string toolTip, string disabledToolTip,
            bool isForeground, string preferredToolbarGroupName, bool isToggle)
        {
            // Every command widget is registered with the Small presentation size.
            return new CommandWidgetVisualizationInfo
            {
                Icon = icon,
                DisclosureIcon = disclosureIcon,
                ToolTip = toolTip,
                DisabledToolTip = disabledToolTip,
                IsForeground = isForeground,
                PreferredToolbarGroupName = preferredToolbarGroupName,
                IsToggle = isToggle,
                PresentationSize = WidgetPresentationSize.Small
            };
        }
    }
}
