using System;
using Dtx.ImageView.Domain;
using Evvovik.Quatato.Interface;

namespace Evvovik.Quatato.Domain
{
    public class TransferFuncElementGrayGamma : TransferFuncElementGray
    {
        #region life cycle

        public TransferFuncElementGrayGamma(double left, double right, double gamma, double endValue)
            : base(left, right)
        {
            Gamma = gamma;
            EndValue = endValue;
        }

        #endregion
        
        public double Gamma { get; set; }

        public double EndValue { get; set; }

        #region methods

        protected override double GetValueInternal(double value)
        {
            // An empty or inverted range would divide by zero or flip the scale, so it yields
            // OutOfRangeValue.
            if (this.MaxInput <= this.MinInput)
            {
                return this.OutOfRangeValue;
            }

            // Normalizes to 0..1 then applies gamma, e.g. range 0..200, value 50, gamma 2, end 255
            // gives 0.0625*255 ≈ 15.9.
            return Math.Pow((value - this.MinInput) / (this.MaxInput - this.MinInput), Gamma) * EndValue;
        }

        #endregion
    }
}
