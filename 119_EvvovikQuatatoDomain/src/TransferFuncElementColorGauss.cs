/*
 * Produces a color whose channels are those of CenterColor scaled by a Gaussian of the distance
 * from Center, with Radius as the standard deviation. The input range is kept at three standard
 * deviations either side of Center: the constructor passes that range to the base, and the Center
 * and Radius setters recompute MinInput and MaxInput on each change.
 */
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// This class implements an transfer function element using a gauss bell for a color TF.
    /// </summary>
    public class TransferFuncElementColorGauss : TransferFuncElementColor
    {
        /// <summary>
        /// Fields are assigned directly rather than through the setters, because the range is
        /// already handed to the base constructor; e.g. center 5 and stdDev 2 give -1 to 11.
        /// </summary>
        public TransferFuncElementColorGauss(double center, double stdDev)
            : base(center - 3.0 * stdDev, center + 3.0 * stdDev)
        {
            _center = center;
            _stdDev = stdDev;
        }

        #region public properties
        private ArgbColor _centerColor;
        public ArgbColor CenterColor
        {
            get
            {
                return _centerColor;
            }
            set
            {                
                _centerColor = value;
            }
        }

        private double _center;
        public double Center 
        {
            get
            {
                return _center;
            }
            set
            {                
                // Uses the current Radius, so moving Center shifts the range without changing its
                // width.
                MinInput = value - 3.0 * Radius;
                MaxInput = value + 3.0 * Radius;
                _center = value;
            }
        }

        private double _stdDev;
        public double Radius
        {
            get
            {
                return _stdDev;
            }
            set
            {
                // Recenters the new width on the current Center; e.g. Center 5 with Radius set to
                // 1 gives 2 to 8.
                MinInput = Center - 3.0 * value;
                MaxInput = Center + 3.0 * value;
                _stdDev = value;
            }
        }
        #endregion

        protected override ArgbColor GetValueInternal(double value)
        {
            // The signed offset from Center and the standard deviation go to QuatatoMath.Gauss,
            // and the one resulting factor scales all four channels of CenterColor, alpha
            // included.
            var gauss = (float)QuatatoMath.Gauss(value - _center, _stdDev);

            return new ArgbColor(
              gauss * CenterColor.Af,
              gauss * CenterColor.Rf,
              gauss * CenterColor.Gf,
              gauss * CenterColor.Bf);
        }
    }
}
