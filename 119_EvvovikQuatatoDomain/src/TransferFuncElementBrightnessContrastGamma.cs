/*
 * Maps an input value to a color. It first rescales the value to a 0..1 fraction of the element's
 * MinInput..MaxInput range. It then passes that fraction through a BCGIExecutor built from
 * brightness, contrast, gamma and inversion. Finally it derives each channel from StartColor and
 * EndColor at the adjusted fraction. The colors are assigned through properties after
 * construction.
 */
using VelnoLin.Tools.Extensions.Color;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    public class TransferFuncElementBrightnessContrastGamma : TransferFuncElementColor
    {
        private ArgbColor _endColor;
        private ArgbColor _startColor;

        /// <summary>
        /// Created once in the constructor. To change brightness, contrast, gamma or inversion,
        /// build a new element.
        /// </summary>
        private readonly BCGIExecutor _bcgi;

        public TransferFuncElementBrightnessContrastGamma(double minValue, double maxValue, double brightness, double contrast, double gamma, bool applyInversion)
            : base(minValue, maxValue)
        {
            _bcgi = new BCGIExecutor(brightness, contrast, gamma, applyInversion);
        }

        public ArgbColor EndColor
        {
            get { return _endColor; }
            set
            {
                _endColor = value;
            }
        }

        public ArgbColor StartColor
        {
            get { return _startColor; }
            set
            {
                _startColor = value;
            }
        }

        public BCGIExecutor BCGI => _bcgi;

        /// <summary>
        /// Example: with MinInput 0.2 and MaxInput 0.6, a value of 0.5 gives 0.75 before the BCGI
        /// adjustment.
        /// </summary>
        protected override ArgbColor GetValueInternal(double value)
        {
            // linearly approximate values
            var normed = (value - MinInput) / (MaxInput - MinInput);

            // normalize value
            normed = _bcgi.ApplyToNormalizedValue(normed);

            // Alpha and the three color channels are each computed separately from the float
            // channel values of StartColor and EndColor, then cast back to float.
            var a = (float)QuatatoMath.Linear(StartColor.Af, EndColor.Af, normed);
            var r = (float)QuatatoMath.Linear(StartColor.Rf, EndColor.Rf, normed);
            var g = (float)QuatatoMath.Linear(StartColor.Gf, EndColor.Gf, normed);
            var b = (float)QuatatoMath.Linear(StartColor.Bf, EndColor.Bf, normed);

            var newColor = new ArgbColor(a, r, g, b);

            return newColor;
        }
    }
}
