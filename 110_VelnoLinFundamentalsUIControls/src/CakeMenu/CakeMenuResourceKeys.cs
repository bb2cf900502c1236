/*
 * Provides two ComponentResourceKey values that name the cake menu's default selection and
 * background brushes.
 */
using System.Windows;

namespace VelnoLin.Fundamentals.UI.Controls.CakeMenu
{
    /// <summary>
    /// Resource key for menu resource defaults.
    /// </summary>
    public class CakeMenuResourceKeys
    {
        /// <summary>
        /// Each key's resource id is a new object, so only this exact field can match it in a
        /// lookup.
        /// </summary>
        public static readonly ComponentResourceKey MenuSelectionBrushKey =
          new ComponentResourceKey(
            typeof(CakeMenuResourceKeys),
            new object());

        /// <summary>
        /// This key differs from MenuSelectionBrushKey because its id is a different object.
        /// </summary>
        public static readonly ComponentResourceKey MenuBackgroundBrushKey =
          new ComponentResourceKey(
            typeof(CakeMenuResourceKeys),
            new object());
    }
}
