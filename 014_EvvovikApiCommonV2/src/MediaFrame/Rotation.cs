namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Represents the rotation of a rotation-able media
    /// </summary>
    public class Rotation
    {
        /// <summary>
        /// Initializes a rotation
        /// </summary>
        /// <param name="u">Rotation angle in u direction, specified in degree</param>
        /// <param name="v">Rotation angle in v direction, specified in degree</param>
        /// <param name="z">Rotation angle in z direction, specified in degree</param>
        public Rotation(double u, double v, double z)
        {
            // All three angles are in degrees and are not normalized, so 370 stays 370.
            U = u;
            V = v;
            Z = z;
        }

        /// <summary>
        /// Rotation angle in u direction, specified in degree
        /// </summary>
        public double U { get; set; }

        /// <summary>
        /// Rotation angle in v direction, specified in degree
        /// </summary>
        public double V { get; set; }

        /// <summary>
        /// Rotation angle in z direction, specified in degree
        /// </summary>
        public double Z { get; set; }
    }
}
