/*
 * Maps an input value to a color by normalizing it against the element's input range, raising that
 * fraction to Gamma, and passing the result with each channel pair of StartColor and EndColor to
 * QuatatoMath.Linear. The colors and Gamma are plain settable fields read on every call, so a
 * change applies to the next lookup.
 */
using System;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// This class implements an transfer function element using a gamma function for a color TF.
    /// </summary>
    public class TransferFuncElementColorGamma : TransferFuncElementColor
    {
        public TransferFuncElementColorGamma(double minValue, double maxValue, double gamma)
            : base(minValue, maxValue)
        {
            Gamma = gamma;
        }
        #region public properties
        private ArgbColor _endColor;
        public ArgbColor EndColor
        {
            get
            {
                return _endColor;
            }
            set
            {                
                _endColor = value;
            }
        }
        private ArgbColor _startColor;
        public ArgbColor StartColor
        {
            get
            {
                return _startColor;
            }
            set
            {                
                _startColor = value;
            }
        }

        private double _gamma;
        public double Gamma
        {
            get
            {
                return _gamma;
            }
            set
            {                
                _gamma = value;
            }
        }
        #endregion


        protected override ArgbColor GetValueInternal(double value)
        {
            // Fraction of the way from MinInput to MaxInput, raised to Gamma; e.g. range 0 to 10,
            // value 5 and Gamma 2 give 0.5² = 0.25, while Gamma 1 keeps 0.5.
            var norm = (float)Math.Pow((value - MinInput) / (MaxInput - MinInput), Gamma);
            // Alpha is combined the same way as the color channels, and the arguments go in alpha,
            // red, green, blue order.
            return new ArgbColor(
              QuatatoMath.Linear(StartColor.Af, EndColor.Af, norm),
              QuatatoMath.Linear(StartColor.Rf, EndColor.Rf, norm),
              QuatatoMath.Linear(StartColor.Gf, EndColor.Gf, norm),
              QuatatoMath.Linear(StartColor.Bf, EndColor.Bf, norm));
        }
    }
}
