using System;
using System.Windows;

namespace VelnoLin.Tools.Extensions.Rendering
{
    /// <summary>
    /// How much overlays (annotation lines, texts, icons) are scaled up when a view is rendered
    /// off screen, given the size rendered and its resolution (content units per pixel). Lets a
    /// large export keep overlays readable.
    /// </summary>
    public sealed class VisualScaling
    {
        private readonly Func<Size, double, double> _scalingFactor;

        private VisualScaling(Func<Size, double, double> scalingFactor)
        {
            _scalingFactor = scalingFactor;
        }

        /// <summary>No scaling: factor 1 for every size.</summary>
        public static VisualScaling None { get; } = new VisualScaling((size, resolution) => 1.0);

        /// <summary>A scaling that depends on the rendered size only.</summary>
        public static VisualScaling Create(Func<Size, double> scalingFactor)
        {
            if (scalingFactor == null)
                throw new ArgumentNullException(nameof(scalingFactor));

            return new VisualScaling((size, resolution) => scalingFactor(size));
        }

        /// <summary>A scaling that depends on the rendered size and its resolution.</summary>
        public static VisualScaling Create(Func<Size, double, double> scalingFactor)
        {
            if (scalingFactor == null)
                throw new ArgumentNullException(nameof(scalingFactor));

            return new VisualScaling(scalingFactor);
        }

        /// <summary>
        /// The overlay scaling factor for a rendering of renderSize pixels at renderResolution;
        /// throws when the function gives no positive finite number.
        /// </summary>
        public double GetScalingFactor(Size renderSize, double renderResolution)
        {
            double factor = _scalingFactor(renderSize, renderResolution);
            if (double.IsNaN(factor) || double.IsInfinity(factor) || factor <= 0)
                throw new InvalidOperationException($"The visual scaling gave {factor} for {renderSize} at {renderResolution}; a positive factor is needed.");

            return factor;
        }
    }
}
