/*
 * Static resource keys for the odontogram's tooth brushes, quadrant item templates, styles,
 * converters and template selector, which its XAML resources are defined under and looked up by.
 * Each key pairs typeof(SharedResources) with a new object as its ResourceId. Two keys therefore
 * compare equal only if they are the same field, so XAML must refer to these fields with x:Static
 * rather than building equal keys itself.
 */
using System.Windows;

namespace Evvovik.Sidexis.UIControls.Odontogram
{
    public static class SharedResources
    {
        /// <summary>
        /// Brush keys exist only for teeth 11 to 18 and 41 to 48, sixteen in all. A resource for
        /// any other tooth has no key here to be found under.
        /// </summary>
        public static readonly ComponentResourceKey Tooth11BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth12BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth13BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth14BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth15BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth16BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth17BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth18BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth41BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth42BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth43BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth44BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth45BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth46BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth47BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        public static readonly ComponentResourceKey Tooth48BrushKey = new ComponentResourceKey(typeof(SharedResources),
            new object());

        /// <summary>
        /// Four item template keys, one per chart quadrant: left top, left bottom, right top and
        /// right bottom.
        /// </summary>
        public static readonly ComponentResourceKey OdontogramLeftTopItemTemplateKey =
            new ComponentResourceKey(typeof(SharedResources), new object());

        public static readonly ComponentResourceKey OdontogramLeftBottomItemTemplateKey =
            new ComponentResourceKey(typeof(SharedResources), new object());

        public static readonly ComponentResourceKey OdontogramRightTopItemTemplateKey =
            new ComponentResourceKey(typeof(SharedResources), new object());

        public static readonly ComponentResourceKey OdontogramRightBottomItemTemplateKey =
            new ComponentResourceKey(typeof(SharedResources), new object());

        /// <summary>
        /// Style keys for the toggle button inside each item and for the item container that hosts
        /// it.
        /// </summary>
        public static readonly ComponentResourceKey OdontogramToggleButtonStyleKey =
            new ComponentResourceKey(typeof(SharedResources), new object());

        public static readonly ComponentResourceKey OdontogramItemContainerStyleKey =
            new ComponentResourceKey(typeof(SharedResources), new object());

        /// <summary>
        /// Keys for two converters and a template selector, which bindings in the resources look up
        /// through these fields.
        /// </summary>
        public static readonly ComponentResourceKey InvertBooleanConverterKey =
            new ComponentResourceKey(typeof(SharedResources), new object());

        public static readonly ComponentResourceKey AnatomicRegionToBrushConverterKey =
            new ComponentResourceKey(typeof(SharedResources), new object());

        public static readonly ComponentResourceKey AnatomicRegionTemplateSelectorKey =
            new ComponentResourceKey(typeof(SharedResources), new object());
    }
}
