/*
 * Declares the keys under which the odontogram's brushes, item templates, styles, converters and
 * template selector are registered and looked up. Each key is created once in the static
 * constructor with a fresh object as its id, so code and XAML must reference these static fields
 * to reach a resource.
 */
namespace VelnoLin.Fundamentals.UI.Controls.Odontogram {
    using System.Windows;

    /// <summary>
    /// Abstract and holding only static fields, it also anchors every key to this assembly: WPF
    /// resolves ComponentResourceKey resources from the theme dictionaries of the assembly that
    /// contains TypeInTargetAssembly.
    /// </summary>
    public abstract class SharedResources {
        /// <summary>
        /// One brush key per tooth, eight for teeth 11 to 18.
        /// </summary>
        public static readonly ComponentResourceKey Tooth11BrushKey;
        public static readonly ComponentResourceKey Tooth12BrushKey;
        public static readonly ComponentResourceKey Tooth13BrushKey;
        public static readonly ComponentResourceKey Tooth14BrushKey;
        public static readonly ComponentResourceKey Tooth15BrushKey;
        public static readonly ComponentResourceKey Tooth16BrushKey;
        public static readonly ComponentResourceKey Tooth17BrushKey;
        public static readonly ComponentResourceKey Tooth18BrushKey;

        /// <summary>
        /// Eight more brush keys, for teeth 41 to 48.
        /// </summary>
        public static readonly ComponentResourceKey Tooth41BrushKey;
        public static readonly ComponentResourceKey Tooth42BrushKey;
        public static readonly ComponentResourceKey Tooth43BrushKey;
        public static readonly ComponentResourceKey Tooth44BrushKey;
        public static readonly ComponentResourceKey Tooth45BrushKey;
        public static readonly ComponentResourceKey Tooth46BrushKey;
        public static readonly ComponentResourceKey Tooth47BrushKey;
        public static readonly ComponentResourceKey Tooth48BrushKey;
        /// <summary>
        /// Item template keys for four layouts, one for each combination of left or right with top
        /// or bottom.
        /// </summary>
        public static readonly ComponentResourceKey OdontogramLeftTopItemTemplateKey;
        public static readonly ComponentResourceKey OdontogramLeftBottomItemTemplateKey;
        public static readonly ComponentResourceKey OdontogramRightTopItemTemplateKey;
        public static readonly ComponentResourceKey OdontogramRightBottomItemTemplateKey;
        public static readonly ComponentResourceKey OdontogramToggleButtonStyleKey;
        public static readonly ComponentResourceKey OdontogramItemContainerStyleKey;
        /// <summary>
        /// Non-visual resources, two converters and a template selector, are keyed the same way as
        /// the brushes and templates.
        /// </summary>
        public static readonly ComponentResourceKey InvertBooleanConverterKey;
        public static readonly ComponentResourceKey AnatomicRegionToBrushConverterKey;
        public static readonly ComponentResourceKey AnatomicRegionTemplateSelectorKey;
        /// <summary>
        /// The runtime runs this once, before the first access to any of these fields, so every key
        /// exists before a lookup uses it. Assignment order differs from declaration order, which
        /// does not matter because no key depends on another.
        /// </summary>
        static SharedResources() {
            // ComponentResourceKey equality compares the anchor type and the ResourceId. Each new
            // object() equals only itself, so every key here is distinct, and a key built
            // elsewhere with the same type never matches one of these.
            OdontogramItemContainerStyleKey = new ComponentResourceKey(typeof(SharedResources), new object());
            InvertBooleanConverterKey = new ComponentResourceKey(typeof(SharedResources), new object());
            AnatomicRegionToBrushConverterKey = new ComponentResourceKey(typeof(SharedResources), new object());

            Tooth11BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth12BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth13BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth14BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth15BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth16BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth17BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth18BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth41BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth42BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth43BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth44BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth45BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth46BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth47BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());
            Tooth48BrushKey = new ComponentResourceKey(typeof(SharedResources), new object());

            OdontogramLeftTopItemTemplateKey = new ComponentResourceKey(typeof(SharedResources), new object());
            OdontogramLeftBottomItemTemplateKey = new ComponentResourceKey(typeof(SharedResources), new object());
            OdontogramRightTopItemTemplateKey = new ComponentResourceKey(typeof(SharedResources), new object());
            OdontogramRightBottomItemTemplateKey = new ComponentResourceKey(typeof(SharedResources), new object());
            OdontogramToggleButtonStyleKey = new ComponentResourceKey(typeof(SharedResources), new object());

            AnatomicRegionTemplateSelectorKey = new ComponentResourceKey(typeof(SharedResources), new object());
        }
    }
}
