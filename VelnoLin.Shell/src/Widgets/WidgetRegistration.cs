using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets
{
    /// <summary>
    /// A widget type registered for toolbars: where it goes, its category, how it is shown and,
    /// optionally, the factory of its views.
    /// </summary>
    public class WidgetRegistration
    {
        public WidgetRegistration(Type widgetType, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategoryModel category,
            WidgetVisualizationInfo visualizationInfo, Type viewFactoryType = null)
        {
            WidgetType = widgetType ?? throw new ArgumentNullException(nameof(widgetType));
            RegistrationCategories = (registrationCategories ?? Enumerable.Empty<IRegistrationCategory>()).ToList();
            Category = category;
            VisualizationInfo = visualizationInfo;
            ViewFactoryType = viewFactoryType;
        }

        public Type WidgetType { get; }

        public IReadOnlyCollection<IRegistrationCategory> RegistrationCategories { get; }

        public WidgetCategoryModel Category { get; }

        public WidgetVisualizationInfo VisualizationInfo { get; }

        /// <summary>
        /// Null for the default view of the widget's kind.
        /// </summary>
        public Type ViewFactoryType { get; }

        /// <summary>
        /// The context type of the widget (the T of its IWidgetModel&lt;T&gt;), or null.
        /// </summary>
        public Type ContextType
        {
            get
            {
                var widgetInterface = WidgetType.GetInterfaces()
                    .FirstOrDefault(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IWidgetModel<>));
                return widgetInterface?.GetGenericArguments()[0];
            }
        }
    }
}
