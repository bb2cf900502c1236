/*
 * Declares component resource keys, owned by this type, for a color picker border style and a
 * visibility converter, each keyed by a new unique object.
 */
using System.Windows;
using System.ComponentModel.Composition;

namespace VelnoLin.Fundamentals.UI.Controls
{
    public abstract class ColorPickerResourceKeys
    {
        public static readonly ComponentResourceKey ColorPickerBorderStyleKey = new ComponentResourceKey(typeof(ColorPickerResourceKeys), new object());
        public static readonly ComponentResourceKey BooleanToVisibilityHiddenConverter = new ComponentResourceKey(typeof(ColorPickerResourceKeys), new object());

}
}
