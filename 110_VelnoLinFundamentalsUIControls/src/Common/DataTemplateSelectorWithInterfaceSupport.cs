/*
 * Chooses a DataTemplate for an item by looking up implicit templates keyed on its runtime type,
 * then on each interface it implements, so templates declared with an interface as DataType can
 * apply. An optional SupportedInterfaces list narrows the candidates, and the base selector's
 * result is the fallback.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls.Extensions;

namespace VelnoLin.Fundamentals.UI.Controls.Common
{
    public sealed class DataTemplateSelectorWithInterfaceSupport : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is null)
                return base.SelectTemplate(item, container);

            var containerFrameworkElement = container as FrameworkElement;
            if (containerFrameworkElement is null)
                return base.SelectTemplate(item, container);

            var itemType = item.GetType();
            var dynamicTypes = Enumerable.Repeat(itemType, 1).Concat(itemType.GetInterfaces());

            // When the list has entries, this filter also applies to the concrete type, so the
            // concrete type is skipped unless it is listed too.
            if (!SupportedInterfaces.IsNullOrEmpty())
                dynamicTypes = dynamicTypes.Where(@interface => SupportedInterfaces.Contains(@interface));

            var dynamicTypeKeys = dynamicTypes.Select(t => new DataTemplateKey(t));

            // The query is lazy, so lookups stop at the first key that resolves to a DataTemplate;
            // TryFindResource returns null on a miss, and OfType drops that null.
            var template = dynamicTypeKeys
                .Select(containerFrameworkElement.TryFindResource)
                .OfType<DataTemplate>()
                .FirstOrDefault();

            if (template is not null)
                return template;

            // fallback
            return base.SelectTemplate(item, container);
        }

        public Type[] SupportedInterfaces { get; set; }
    }
}
