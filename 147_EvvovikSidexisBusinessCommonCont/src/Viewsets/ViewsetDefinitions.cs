/*
 * Static layout constants for viewset templates, in units where the base total area is 1.5 wide by
 * 1.0 high. Most values are private constants returned by static getters; a few are static
 * properties initialized once. Two helpers build on them. GetAnatomicRegionsOrFallback picks a
 * region string. FitToRoi takes the bounds of a set of rectangles, pads them by one grid cell on
 * every side and clamps the result to the base area.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    
    public static class ViewsetDefinitions
    {
        private const int DEFAULT_MIN_NUMBER_OF_TEMPLATE_ITEMS = 1;
        private const int DEFAULT_MAX_NUMBER_OF_TEMPLATE_ITEMS = 30;
        private const int DEFAULT_NUMBER_OF_DIGITS = 3;
        private const int DEFAULT_DIMENSIONLESS_HEIGHT = 40;
        private const int DEFAULT_DIMENSIONLESS_WIDTH = 60;
        private const int DEFAULT_TOTAL_TO_FRAME_RELATION = 10;
        private const int DEFAULT_TOTAL_TO_TEXT_RELATION = 60;
        private const int DEFAULT_TOTAL_TO_THICKNESS_RELATION = 1000;
        private const int DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_X_OFFSET = 15;
        private const int DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_Y_OFFSET = 15;
        private const double DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_ADDITIONAL_HEIGHT_SCALING_FACTOR = 1.0;
        private const double DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_ADDITIONAL_WIDTH_SCALING_FACTOR = 1.0;
        private const double DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_OPACITY = 1.0;
        private const double DEFAULT_NORMED_SCALE = 500.0;
        private const int DEFAULT_BORDER_THICKNESS_TO_TOTAL_TO_THICKNESS_RELATION = 3;
        private const int DEFAULT_QUADRANT_LINE_STROKE_THICKNESS_TO_TOTAL_TO_THICKNESS_RELATION = 2;
        private const double DEFAULT_WIDTH_TO_HEIGHT_RELATION = 1.5;
        private const double DEFAULT_BASE_TOTAL_HEIGHT = 1.0;
        private const double DEFAULT_BASE_TOTAL_WIDTH = 1.5;
        private const double DEFAULT_BASE_FRAME_HEIGHT = 0.150;
        private const double DEFAULT_BASE_FRAME_WIDTH = 0.225;
        private const double DEFAULT_BORDER_UNIFORM_THICKNESS = 0.0045000000000000005;
        private const double DEFAULT_GRID_PEN_THICKNESS = 0.0015;
        private const double DEFAULT_QUADRANT_LINE_STROKE_THICKNESS = 0.003;
        private const double DEFAULT_GRID_CELL_HEIGHT = 0.025;
        private const double DEFAULT_GRID_CELL_WIDTH = 0.025;

        public static int MinimumNumberOfTemplateItems
        {
            get { return DEFAULT_MIN_NUMBER_OF_TEMPLATE_ITEMS; }
        }

        public static int MaximumNumberOfTemplateItems
        {
            get { return DEFAULT_MAX_NUMBER_OF_TEMPLATE_ITEMS; }
        }

        public static int NumberOfDigits
        {
            get { return DEFAULT_NUMBER_OF_DIGITS; }
        }

        /// <summary>
        /// Derived from NumberOfDigits: with 3 digits, 1 / 10^3 gives 0.001. Changing
        /// DEFAULT_NUMBER_OF_DIGITS changes Precision too.
        /// </summary>
        public static double Precision
        {
            get { return 1 / Math.Pow(10, NumberOfDigits); }
        }

        public static int DimensionlessHeight
        {
            get { return DEFAULT_DIMENSIONLESS_HEIGHT; }
        }

        public static int DimensionlessWidth
        {
            get { return DEFAULT_DIMENSIONLESS_WIDTH; }
        }

        /// <summary>
        /// Initialized once at type load; its neighbours instead return their constant on every
        /// read. The observable value is the same either way.
        /// </summary>
        public static double NormedScale { get; } = DEFAULT_NORMED_SCALE;

        public static double BaseTotalHeight
        {
            get { return DEFAULT_BASE_TOTAL_HEIGHT; }
        }

        public static double BaseTotalWidth
        {
            get { return DEFAULT_BASE_TOTAL_WIDTH; }
        }

        public static double BaseTextSize { get; } = 0.025;

        /// <summary>
        /// Computed from BaseTextSize at type initialization: 7.0 / 8 * 0.025 = 0.021875. Static
        /// initializers run in textual order, so BaseTextSize must stay declared above this line;
        /// otherwise this value would be computed from 0.
        /// </summary>
        public static double SemiCondensedBaseTextSize { get; } = 7.0 / 8 * BaseTextSize;

        public static int TotalToFrameRelation
        {
            get { return DEFAULT_TOTAL_TO_FRAME_RELATION; }
        }

        public static int TotalToTextRelation
        {
            get { return DEFAULT_TOTAL_TO_TEXT_RELATION; }
        }

        public static int TotalToThicknessRelation
        {
            get { return DEFAULT_TOTAL_TO_THICKNESS_RELATION; }
        }

        public static int DragAndDropFeedbackObjectXOffset
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_X_OFFSET; }
        }

        public static int DragAndDropFeedbackObjectYOffset
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_Y_OFFSET; }
        }

        public static double DragAndDropFeedbackObjectAdditionalHeightScalingFactor
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_ADDITIONAL_HEIGHT_SCALING_FACTOR; }
        }

        public static double DragAndDropFeedbackObjectAdditionalWidthScalingFactor
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_ADDITIONAL_WIDTH_SCALING_FACTOR; }
        }

        public static double DragAndDropFeedbackObjectOpacity
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_OPACITY; }
        }

        /// <summary>
        /// Frame at the origin, 0.225 wide and 0.150 high; the Rect constructor takes the width
        /// before the height.
        /// </summary>
        public static Rect BaseFrame { get; } = new Rect(0, 0, DEFAULT_BASE_FRAME_WIDTH, DEFAULT_BASE_FRAME_HEIGHT);

        /// <summary>
        /// Built from getters that return constants, so its position among the static initializers
        /// does not matter; the size is 1.5 by 1.0.
        /// </summary>
        public static Size BaseTotalSize { get; } = new Size(BaseTotalWidth, BaseTotalHeight);

        public static double BorderUniformThickness
        {
            get { return DEFAULT_BORDER_UNIFORM_THICKNESS; }
        }

        public static double GridPenThickness
        {
            get { return DEFAULT_GRID_PEN_THICKNESS; }
        }

        public static double QuadrantLineStrokeThickness
        {
            get { return DEFAULT_QUADRANT_LINE_STROKE_THICKNESS; }
        }

        public static double GridCellHeight
        {
            get { return DEFAULT_GRID_CELL_HEIGHT; }
        }

        public static double GridCellWidth
        {
            get { return DEFAULT_GRID_CELL_WIDTH; }
        }

        /// <summary>
        /// Uses the box regions unless they are null, empty or whitespace, and otherwise falls back
        /// to the parent regions, mapping a null parent to an empty string. For example, (" ", "A")
        /// returns "A" and (null, null) returns "". A whitespace-only parent value is returned
        /// unchanged.
        /// </summary>
        public static string GetAnatomicRegionsOrFallback(string boxRegions, string parentRegions)
        {
            if (string.IsNullOrWhiteSpace(boxRegions))
            {
                return parentRegions ?? string.Empty;
            }
            else
            {
                return boxRegions;
            }
        }

        /// <summary>
        /// Null or empty input yields the full base area at the origin.
        /// </summary>
        public static Rect FitToRoi(IEnumerable<Rect> rectangles)
        {
            if (rectangles == null)
            {
                return new Rect(new Point(), BaseTotalSize);
            }

            // Reuses the input when it is already an IList. Otherwise it materializes the sequence
            // once, so Any and the loop do not enumerate it twice.
            var rectList = rectangles as IList<Rect> ?? rectangles.ToList();
            if (!rectList.Any())
            {
                return new Rect(new Point(), BaseTotalSize);
            }

            // Rect is a struct, so Union modifies this local in place. Union of Empty with another
            // rectangle gives that rectangle, so the first item sets the bounds and each later
            // item widens them.
            var rect = Rect.Empty;
            foreach (var item in rectList)
            {
                rect.Union(item);
            }

            // The result stays Empty only if every input was Rect.Empty, and in that case the base
            // area is returned.
            if (Rect.Empty != rect)
            {
                // Pads by one grid cell (0.025) on each side, clamping the origin at 0 and the
                // size at the base area. For example, a union at (0.1, 0.2) sized 0.5 by 0.3
                // becomes (0.075, 0.175) sized 0.55 by 0.35.
                return new Rect
                {
                    X = Math.Max(0, rect.X - GridCellWidth),
                    Y = Math.Max(0, rect.Y - GridCellHeight),
                    Width = Math.Min(BaseTotalSize.Width, rect.Width + (2 * GridCellWidth)),
                    Height = Math.Min(BaseTotalSize.Height, rect.Height + (2 * GridCellHeight))
                };
            }
            else
            {
                return new Rect(new Point(), BaseTotalSize);
            }
        }
    }
}
