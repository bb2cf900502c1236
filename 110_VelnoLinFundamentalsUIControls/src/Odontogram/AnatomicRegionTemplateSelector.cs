using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;
using System.Windows;
using System.Windows.Controls;

namespace VelnoLin.Fundamentals.UI.Controls.Odontogram
{
    /// <summary>
    /// Present the automatically inferred <see cref="OdontogramAnatomicRegion"/> to a different template
    /// depending on whether the region is relative to an upper or lower tooth, or neither of the former.
    /// </summary>
    public class AnatomicRegionTemplateSelector : DataTemplateSelector
    {
        /// <inheritdoc/>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any item other than an OdontogramAnatomicRegion, including null, gets the default
            // template.
            var region = item as OdontogramAnatomicRegion;

            var element = container as FrameworkElement;
            if (region is null)
            {
                return base.SelectTemplate(item, container);
            }

            if (element is null)
            {
                // no element to search resource from
                // fallback to the default template.
                return base.SelectTemplate(item, container);
            }

            // Returns -1 when the name does not contain "Tooth", and that region keeps the default
            // template.
            var toothQuadrant = region.LogicalName.GetToothQuadrantNumber();
            if (toothQuadrant < 0)
            {
                return base.SelectTemplate(item, container);
            }

            // Quadrants are always 1 to 4 after GetToothQuadrantNumber folds 5 to 8 down by four;
            // the discard arm only keeps the switch exhaustive.
            var key = toothQuadrant switch
            {
                1 => SharedResources.OdontogramLeftTopItemTemplateKey,
                2 => SharedResources.OdontogramRightTopItemTemplateKey,
                3 => SharedResources.OdontogramRightBottomItemTemplateKey,
                4 => SharedResources.OdontogramLeftBottomItemTemplateKey,
                _ => SharedResources.OdontogramLeftTopItemTemplateKey,
            };

            // Yields null if the key is not found from this element upward through the resource
            // lookup chain.
            return element.TryFindResource(key) as DataTemplate;
        }
    }
}
