/*
 * Shared layout constants for the grayscale editor, derived from a 15.5 base unit and a 5 minimum
 * width, plus fixed histogram bitmap dimensions.
 */
using System.Windows;

namespace Evvovik.GrayScaleEditor
{
    /// <summary>
    /// Holds only static members and is abstract, so it is used through static access and never
    /// instantiated.
    /// </summary>
    internal abstract class GrayScaleEditorDefinitions
    {
        #region Static Fields and Properties

        public static double BaseDesignUnit => 15.5;
        public static double MinimumWidth => 5;
        public static double NegatedBaseDesignUnit => -BaseDesignUnit;
        public static double DoubledBaseDesignUnit => 2 * BaseDesignUnit;
        public static double QuadrupledMinimumWidth => 4 * MinimumWidth;
        /// <summary>
        /// For example 2 × 15.5 + 5 = 36, while QuadrupledMinimumWidth gives 4 × 5 = 20.
        /// </summary>
        public static double DoubledBaseDesignUnitWithMinimumWidth => DoubledBaseDesignUnit + MinimumWidth;

        /// <summary>
        /// Pads only left and right by 15.5; top and bottom stay 0.
        /// </summary>
        public static Thickness BaseDesignAdjusterFraming => new Thickness(BaseDesignUnit, 0, BaseDesignUnit, 0);

        public static Thickness MinimumWidthThickness => new Thickness(MinimumWidth);

        public static GridLength BaseDesignGridLength => new GridLength(BaseDesignUnit);
        public static GridLength MinimumWidthGridLength => new GridLength(MinimumWidth);
        public static CornerRadius BaseDesignCornerRadius => new CornerRadius(BaseDesignUnit);

        /// <summary>
        /// The histogram bitmap is 1024 wide by 320 high at 96 DPI; the double form of the height
        /// serves APIs that take double.
        /// </summary>
        public static int HistogramImageHeight => 320;
        public static int HistogramImageWidth => 1024;
        
        
        public static double HistogramImageHeightDouble => (double)HistogramImageHeight;
        public static int HistogramDPI => 96;

        
        #endregion
    }
}
