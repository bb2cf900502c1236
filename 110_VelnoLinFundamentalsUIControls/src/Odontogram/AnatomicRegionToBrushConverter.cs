/*
 * Picks the brush for one tooth region in a multi-binding, where the first value is the region and
 * the second is the element whose resource scope is searched. The quadrant and tooth number are
 * read from the region's logical name, folded onto quadrants 1 and 4, formatted into a key string
 * and matched to a shared resource key, which is then resolved on the element. The conversion is
 * one-way.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;

namespace VelnoLin.Fundamentals.UI.Controls.Odontogram
{
    /// <summary>
    /// Customize the geometry (shape) of an <see cref="OdontogramAnatomicRegion"/>'s visual representation.
    /// </summary>
    public class AnatomicRegionToBrushConverter : IMultiValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            OdontogramAnatomicRegion region;
            FrameworkElement element;

            // A null array returns Binding.DoNothing and leaves the target value as it is, whereas
            // a wrong count or wrong types below return null and clear it.
            if (values is null)
            {
                return Binding.DoNothing;
            }

            if (values.Length != 2)
            {
                return null;
            }

            // Unset or null inputs usually mean a source binding has not resolved yet, so the
            // current value is kept rather than replaced.
            if (values.Any(value => value is null || value == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            region = values[0] as OdontogramAnatomicRegion;
            if (region is null)
            {
                return null;
            }

            element = values[1] as FrameworkElement;
            if (element is null)
            {
                return null;
            }

            // Both extension methods return -1 for a name without "Tooth", which yields the key
            // "Tooth-1-1BrushKey"; it matches no case, so no brush is returned.
            var toothNumber = region.LogicalName.GetToothNumber();
            var toothQuadrant = region.LogicalName.GetToothQuadrantNumber();

            // quadrants 2 and 3 share the brushes of quadrants 1 and 4
            if (toothQuadrant == 2)
            {
                toothQuadrant = 1;
            }

            if (toothQuadrant == 3)
            {
                toothQuadrant = 4;
            }

            // Example: a region with quadrant 2 and tooth 3 is folded to quadrant 1, giving
            // "Tooth13BrushKey" and so SharedResources.Tooth13BrushKey.
            var resourceKey = string.Format(
                "Tooth{0}{1}BrushKey",
                toothQuadrant,
                toothNumber
            );

            // With no matching case, key stays null and no brush is returned.
            ResourceKey key = default;
            // Only quadrants 1 and 4 with teeth 1 to 8 are mapped, so any key outside those
            // sixteen falls through.
            switch (resourceKey)
            {
                case "Tooth11BrushKey":
                    key = SharedResources.Tooth11BrushKey;
                    break;
                case "Tooth12BrushKey":
                    key = SharedResources.Tooth12BrushKey;
                    break;
                case "Tooth13BrushKey":
                    key = SharedResources.Tooth13BrushKey;
                    break;
                case "Tooth14BrushKey":
                    key = SharedResources.Tooth14BrushKey;
                    break;
                case "Tooth15BrushKey":
                    key = SharedResources.Tooth15BrushKey;
                    break;
                case "Tooth16BrushKey":
                    key = SharedResources.Tooth16BrushKey;
                    break;
                case "Tooth17BrushKey":
                    key = SharedResources.Tooth17BrushKey;
                    break;
                case "Tooth18BrushKey":
                    key = SharedResources.Tooth18BrushKey;
                    break;
                case "Tooth41BrushKey":
                    key = SharedResources.Tooth41BrushKey;
                    break;
                case "Tooth42BrushKey":
                    key = SharedResources.Tooth42BrushKey;
                    break;
                case "Tooth43BrushKey":
                    key = SharedResources.Tooth43BrushKey;
                    break;
                case "Tooth44BrushKey":
                    key = SharedResources.Tooth44BrushKey;
                    break;
                case "Tooth45BrushKey":
                    key = SharedResources.Tooth45BrushKey;
                    break;
                case "Tooth46BrushKey":
                    key = SharedResources.Tooth46BrushKey;
                    break;
                case "Tooth47BrushKey":
                    key = SharedResources.Tooth47BrushKey;
                    break;
                case "Tooth48BrushKey":
                    key = SharedResources.Tooth48BrushKey;
                    break;
            }

            // TryFindResource yields null when the key is not found in scope, and the cast yields
            // null if the resource is not a Brush.
            return key is null ? null : element.TryFindResource(key) as Brush;
        }

        /// <inheritdoc/>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // The brush cannot be mapped back to a region and element, so only one-way bindings
            // may use this converter.
            throw new NotSupportedException("Conversion back not supported");
        }
    }
}
