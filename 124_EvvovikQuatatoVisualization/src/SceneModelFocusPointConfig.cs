/*
 * Holds the settings for focus point interaction on a 2D slice scene. These cover which axis
 * interactions are enabled, whether endo-style slice rotation and focus point deactivation apply,
 * and the line offset, maximum length and thickness. All values are fixed in the constructor and
 * exposed through get-only properties, so changing one means building a new config.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Scene model configuration for the focus point interaction on a <see cref="Scene2DSlice"/>.
    /// </summary>
    public class SceneModelFocusPointConfig : SceneModelConfig<Scene2DSlice>
    {
        /// <summary>
        /// The parameters come in a different order than the assignments below, so callers must
        /// follow the signature order, with the three doubles last.
        /// </summary>
        public SceneModelFocusPointConfig(Scene2DSlice scene, 
            bool isHorizontalAxisInteractionEnabled, 
            bool isVerticalAxisInteractionEnabled, 
            bool isEndoModusSliceRotation,
            bool isFocusPointDeactivated, 
            double focusPointLineCenterOffset, 
            double focusPointInteractionLineMaxLength,
            double lineThickness)
            : base(scene)
        {
            FocusPointLineCenterOffset = focusPointLineCenterOffset;
            FocusPointInteractionLineMaxLength = focusPointInteractionLineMaxLength;
            IsHorizontalAxisInteractionEnabled = isHorizontalAxisInteractionEnabled;
            IsVerticalAxisInteractionEnabled = isVerticalAxisInteractionEnabled;
            IsEndoModusSliceRotationEnabled = isEndoModusSliceRotation;
            IsFocusPointDeactivated = isFocusPointDeactivated;
            LineThickness = lineThickness;
        }


        public bool IsHorizontalAxisInteractionEnabled { get; }

        public bool IsVerticalAxisInteractionEnabled { get; }

        public bool IsEndoModusSliceRotationEnabled { get; }

        public double FocusPointLineCenterOffset { get; }

        public double FocusPointInteractionLineMaxLength { get; }

        public bool IsFocusPointDeactivated { get; }

        public double LineThickness { get; }
    }
}
