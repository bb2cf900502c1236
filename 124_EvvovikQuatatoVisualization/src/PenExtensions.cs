using System;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Extension methods for the <see cref="Pen"/> class.
    /// </summary>
    public static class PenExtensions
    {
        /// <summary>
        /// Convert this scene space pen into a pen that
        /// may be rendered within the <see cref="RenderEngine"/>.
        /// </summary>
        /// <param name="pen"><see cref="Pen"/></param>
        /// <param name="visualElementScaling">
        /// Scaling factor applied to this pen to convert it 
        /// to a rendering space pen.
        /// </param>
        /// <returns>
        /// Returns appropriate rendering pen.
        /// </returns>
        public static Pen ToRenderingPen(this Pen pen, Double visualElementScaling)
        {
            // Builds a new pen rather than changing the scene pen, so the caller's pen keeps its
            // scene-space thickness.
            return new Pen(
                pen.Color,
                pen.DashStyle,
                GetPenThickness(pen, visualElementScaling)
                );
        }

        /// <summary>
        /// Scaled thickness, floored to at least one. For example, 2.7 x 1.5 = 4.05 becomes 4, and
        /// 0.3 x 2 = 0.6 becomes 1, so a line never vanishes.
        /// </summary>
        private static Double GetPenThickness(this Pen scenePen, Double visualElementScaling)
        {
            Double pw = scenePen.Thickness * visualElementScaling;
            if (pw < 1)
                return 1;
            // The cast truncates toward zero, so 1.99 becomes 1.
            return (int)pw;
        }
    }
}
