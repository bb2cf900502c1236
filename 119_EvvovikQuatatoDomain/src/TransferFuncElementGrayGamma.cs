using System;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Defines a scalar transfer element operating in grayscale mode. Gamma curve indicates how the value is calculated.
    /// Can be negative or positive. Max value is according to specified EndValue property.
    /// </summary>
    public class TransferFuncElementGrayGamma : TransferFuncElementGray
    {
        /// <summary>
        /// Not range-checked here, so any double is accepted as the exponent.
        /// </summary>
        private double gamma;
        private double endValue;

        public TransferFuncElementGrayGamma(double left, double right, double gamma, double endValue)
            : base(left, right)
        {
            Gamma = gamma;
            EndValue = endValue;
        }

        /// <summary>
        /// Gets or sets the gamma.
        /// </summary>
        /// <value>
        /// The gamma.
        /// </value>
        public double Gamma
        {
            get { return gamma; }
            set { gamma = value; }
        }

        /// <summary>
        /// Gets or sets the end value.
        /// </summary>
        /// <value>
        /// The end value.
        /// </value>
        public double EndValue
        {
            get { return endValue; }
            set { endValue = value; }
        }

        /// <summary>
        /// Returns the transfer value according to the specified value between [0 ... 1]
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns>
        /// the value
        /// </returns>
        protected override double GetValueInternal(double value)
        {
            // An empty or inverted input range would divide by zero or flip the sign in the
            // formula below, so OutOfRangeValue is returned instead.
            if (this.MaxInput <= this.MinInput)
                return this.OutOfRangeValue;

            // Input is normalised to 0..1, raised to Gamma, then scaled by EndValue. Example:
            // MinInput 0, MaxInput 100, value 25, Gamma 2, EndValue 200 gives 0.25² × 200 = 12.5.
            return Math.Pow((value - this.MinInput) / (this.MaxInput - this.MinInput), this.Gamma) * this.EndValue;
        }
    }
}
