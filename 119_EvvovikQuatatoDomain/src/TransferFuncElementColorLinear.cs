/*
 * Maps an input value inside the element's MinInput..MaxInput range to an ARGB color between
 * StartColor and EndColor. Channels are scaled to 0..1, the input's position in the range becomes
 * the amount passed to QuatatoMath.Linear, and the color channels are blended weighted by their
 * alpha and divided by the blended alpha before being scaled back to bytes.
 */
using System;
using System.Linq;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <inheritdoc cref="T:Evvovik.Quatato.Domain.ITransferFuncElement`2" />
    /// <summary>
    /// Class representing a linear TransferFunction element.
    /// It is defining a color change between two <see cref="T:Evvovik.Quatato.Utilities.ArgbColor" /> objects.
    /// </summary>
    public class TransferFuncElementColorLinear : TransferFuncElementColor
    {
        private ArgbColor _endColor;
        private ArgbColor _startColor;

        /// <summary>
        /// Constructor with all parameters
        /// </summary>
        public TransferFuncElementColorLinear(double minValue, double maxValue) : base(minValue, maxValue)
        {
        }

        /// <summary>
        /// The end color
        /// </summary>
        public ArgbColor EndColor
        {
            get => _endColor;
            set
            {
                _endColor = value;
            }
        }

        /// <summary>
        /// The start color
        /// </summary>
        public ArgbColor StartColor
        {
            get => _startColor;
            set
            {
                _startColor = value;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Calculate the value.
        /// </summary>
        /// <param name="value">The value input.</param>
        /// <returns>Returns the value.</returns>
        protected override ArgbColor GetValueInternal(double value)
        {
            // Bytes become fractions so the blend works in 0..1; 255 gives 1 and 51 gives 0.2.
            var startA = ByteToFloat(StartColor.A);
            var endA = ByteToFloat(EndColor.A);
            var startR = ByteToFloat(StartColor.R);
            var endR = ByteToFloat(EndColor.R);
            var startG = ByteToFloat(StartColor.G);
            var endG = ByteToFloat(EndColor.G);
            var startB = ByteToFloat(StartColor.B);
            var endB = ByteToFloat(EndColor.B);

            // Position within the range: with MinInput 0, MaxInput 100 and value 25 the amount is
            // 0.25.
            var amount = (float) ((value - MinInput) / (MaxInput - MinInput));

            var a = QuatatoMath.Linear(startA, endA, amount);

            // Each channel is multiplied by its own alpha before blending and divided by the
            // blended alpha afterwards, so a nearly transparent end adds little color; negative
            // results are raised to 0.
            var r = Math.Max(QuatatoMath.Linear(startA * startR, endA * endR, amount) / a, 0);
            var g = Math.Max(QuatatoMath.Linear(startA * startG, endA * endG, amount) / a, 0);
            var b = Math.Max(QuatatoMath.Linear(startA * startB, endA * endB, amount) / a, 0);

            // Any channel still above 1 is set to 0, so FloatToByte only gets values up to 1.
            if (r > 1)
                r = 0;
            if (g > 1)
                g = 0;
            if (b > 1)
                b = 0;

            return new ArgbColor(FloatToByte(a), FloatToByte(r), FloatToByte(g), FloatToByte(b));
        }

        private float ByteToFloat(byte input)
        {
            return input / 255F;
        }

        private byte FloatToByte(float input)
        {
            // Math.Round rounds halves to even, so 0.5 becomes 127.5 and then 128.
            return (byte) Math.Round(input * 255);
        }
    }

}
