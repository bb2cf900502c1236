using System;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// The turning and mirroring arithmetic of 2D raster images. A raster image is shown mirrored
    /// first and turned then (clockwise, degrees), as <c>IRasterImageModel.MirrorAndRotate</c> does;
    /// raster images turn by quarter turns only. Angles are kept in [0, 360).
    /// </summary>
    public static class RasterImageOrientation
    {
        /// <summary>Angles closer than this (degrees) to a quarter turn count as that quarter turn.</summary>
        private const double Tolerance = 1e-9;

        /// <summary>The angle as a turn in [0, 360), e.g. -90 gives 270 and 450 gives 90.</summary>
        public static double Normalize(double angle)
        {
            if (double.IsNaN(angle) || double.IsInfinity(angle))
                throw new ArgumentOutOfRangeException(nameof(angle), angle, "An angle must be a finite number.");

            var normalized = ((angle % 360.0) + 360.0) % 360.0;
            return normalized >= 360.0 - Tolerance || normalized < Tolerance ? 0.0 : normalized;
        }

        /// <summary>Whether the angle is a whole number of quarter turns (0, ±90, ±180, ...).</summary>
        public static bool IsQuarterTurn(double angle)
        {
            if (double.IsNaN(angle) || double.IsInfinity(angle))
                return false;

            var quarterTurns = angle / 90.0;
            return Math.Abs(quarterTurns - Math.Round(quarterTurns)) <= Tolerance;
        }

        /// <summary>Whether an image turned by <paramref name="rotation"/> shows its width upright (an odd number of quarter turns).</summary>
        public static bool SwapsSides(double rotation)
        {
            var quarterTurns = (long)Math.Round(Normalize(rotation) / 90.0) % 4;
            return quarterTurns % 2 == 1;
        }

        /// <summary>The turn that brings <paramref name="from"/> to <paramref name="to"/>, clockwise in [0, 360).</summary>
        public static double TurnBetween(double from, double to)
        {
            return Normalize(to - from);
        }

        /// <summary>Whether <paramref name="mirroring"/> is a mirroring an image can be given: about one axis or both.</summary>
        public static bool IsMirroring(AxisAligned2DMirroring mirroring)
        {
            return mirroring == AxisAligned2DMirroring.Horizontal
                   || mirroring == AxisAligned2DMirroring.Vertical
                   || mirroring == AxisAligned2DMirroring.All;
        }

        /// <summary>
        /// The mirroring of the stored image that mirrors the image as shown (turned by
        /// <paramref name="rotation"/>) about <paramref name="shownMirroring"/>: after an odd
        /// number of quarter turns the shown image's vertical axis is the stored image's horizontal
        /// one, so a single axis changes sides; both axes stay both axes.
        /// </summary>
        public static AxisAligned2DMirroring ToImageMirroring(AxisAligned2DMirroring shownMirroring, double rotation)
        {
            if (!SwapsSides(rotation))
                return shownMirroring;

            switch (shownMirroring)
            {
                case AxisAligned2DMirroring.Horizontal:
                    return AxisAligned2DMirroring.Vertical;
                case AxisAligned2DMirroring.Vertical:
                    return AxisAligned2DMirroring.Horizontal;
                default:
                    return shownMirroring;
            }
        }

        /// <summary>
        /// The image's mirroring after the image shown turned by <paramref name="rotation"/> was
        /// mirrored about <paramref name="shownMirroring"/>: mirroring about an axis twice takes
        /// it back, and the turn stays as it is.
        /// </summary>
        public static AxisAligned2DMirroring Mirror(AxisAligned2DMirroring currentMirroring, AxisAligned2DMirroring shownMirroring, double rotation)
        {
            return currentMirroring ^ ToImageMirroring(shownMirroring, rotation);
        }
    }
}
