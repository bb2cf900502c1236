/*
 * Builds a three-element color lookup for a 16-bit intensity window. Min and Max are scaled into
 * the 0..1 range. A brightness/contrast/gamma element ramps from black to white across that span.
 * Two constant elements cover the inputs below and above it. The property setters only store
 * values and rebuild nothing themselves. UpdateTransferFunctionList recreates every element from
 * the current properties, so after a change the list reflects it only once that method runs again.
 * When OutOfRangeColors is set, its colors replace the default handling of inputs outside the
 * window.
 */
using System.Windows.Media;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Brightness and contrast 
    /// </summary>
    public sealed class TFModelVolumeColorGrayScaleRamp : TFModelVolumeColorBase
    {
        /// <summary>
        /// Brightness
        /// </summary>
        private double m_Brightness;

        /// <summary>
        /// Contrast
        /// </summary>
        private double m_Contrast;

        /// <summary>
        /// Gamma correction
        /// </summary>
        private double m_Gamma;

        /// <summary>
        /// Apply inversion of grayscale
        /// </summary>
        private bool m_ApplyInversion;

        /// <summary>
        /// Actual minimal intensity
        /// </summary>
        private ushort m_Min;

        /// <summary>
        /// Actual maximal intensity
        /// </summary>
        private ushort m_Max;

        /// <summary>
        /// What colors to apply to out-of-range values. Null means no handling needed.
        /// </summary>
        private OutOfRangeColors m_OutOfRangeColors;

        /// <summary>
        /// Initializes a new instance of the <see cref="TFModelVolumeColorGrayScaleRamp"/> class.
        /// </summary>
        public TFModelVolumeColorGrayScaleRamp()
            : this(0, (ushort.MaxValue), 0, 1, 1, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TFModelVolumeColorGrayScaleRamp"/> class.
        /// </summary>
        public TFModelVolumeColorGrayScaleRamp(ushort min, ushort max, double brightness, double contrast, double gamma, bool applyInversion)
        { 
            // Every value is stored without checks, so nothing here requires Min to be below Max.
            Min = min;
            Max = max;
            Brightness = brightness;
            Contrast = contrast;
            Gamma = gamma;
            ApplyInversion = applyInversion;

            // Update runs only after all six properties are assigned, so the first list is built
            // from the full set of values.
            Update();
        }

        public double Brightness 
        {
            get { return m_Brightness; }
            set
            {
                m_Brightness = value;
            }
        }

        public double Contrast 
        {
            get { return m_Contrast; }
            set
            {
                m_Contrast = value;
            }
        }

        public double Gamma
        {
            get { return m_Gamma; }
            set
            {
                m_Gamma = value;
            }
        }

        public bool ApplyInversion 
        {
            get { return m_ApplyInversion; }
            set
            {
                m_ApplyInversion = value;
            }
        }

        public ushort Min
        {
            get { return m_Min; }
            set
            {
                m_Min = value;
            }
        }

        public ushort Max
        {
            get { return m_Max; }
            set
            {
                m_Max = value;
            }
        }

        public OutOfRangeColors OutOfRangeColors
        {
            get
            {
                return m_OutOfRangeColors;
            }
            set
            {
                m_OutOfRangeColors = value;
            }
        }

        /// <summary>
        /// The elements are rebuilt from scratch on each call, so earlier elements never survive a
        /// parameter change.
        /// </summary>
        protected override void UpdateTransferFunctionList()
        {
            // function
            var upperNormalized = Max / (double)ushort.MaxValue;
            // Casting to double avoids integer division, which would give 0 for any value below
            // 65535. For example, Min 1000 gives about 0.0153, and Max 65535 gives exactly 1.0.
            var lowerNormalized = Min / (double)ushort.MaxValue;

            // Its input range starts as the single point 0, and it keeps that range unless
            // out-of-range colors are set.
            var beforeLowFunction = new TransferFuncElementColorConst(0, 0) { AggregatorFunc = TransferFuncAggregators.Max };
            var comparerFunction = new TransferFuncElementBrightnessContrastGamma(lowerNormalized, upperNormalized, Brightness, Contrast, Gamma, ApplyInversion)
            {
                StartColor = new ArgbColor(Colors.Black),
                EndColor = new ArgbColor(Colors.White)
            };
            // Covers inputs from the top of the window up to 1. It takes the color the ramp gives
            // at upperNormalized, so values above Max continue at the ramp's end color.
            var afterHighFunction = new TransferFuncElementColorConst(upperNormalized, 1);
            afterHighFunction.Color = comparerFunction.GetValue(upperNormalized);
            afterHighFunction.AggregatorFunc = TransferFuncAggregators.Max;

            // Out of range functions handling
            if (OutOfRangeColors != null)
            {
                // With out-of-range colors, the lower constant widens to cover 0 up to
                // lowerNormalized and takes MinColor. The upper constant's ramp-derived color is
                // replaced by MaxColor. If Min is 0, lowerNormalized is 0 and the lower range
                // stays a single point.
                beforeLowFunction.MaxInput = lowerNormalized;
                beforeLowFunction.Color = OutOfRangeColors.MinColor;
                afterHighFunction.Color = OutOfRangeColors.MaxColor;
            }

            // Clearing before adding keeps the list at exactly these three elements across
            // rebuilds.
            TransferFunctionLUTElements.Clear();

            TransferFunctionLUTElements.Add(comparerFunction);
            TransferFunctionLUTElements.Add(beforeLowFunction);
            TransferFunctionLUTElements.Add(afterHighFunction);
        }
    }
}
