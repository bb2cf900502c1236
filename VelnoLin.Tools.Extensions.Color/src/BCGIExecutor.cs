using System;

namespace VelnoLin.Tools.Extensions.Color
{
    /// <summary>
    /// Applies brightness, contrast, gamma and inversion (BCGI) to normalised gray values
    /// (0 = black, 1 = white), in this order: the value is clamped to 0..1, stretched by Contrast
    /// around the middle gray 0.5, shifted by Brightness, clamped again, raised to 1 / Gamma
    /// (a gamma above 1 lightens the mid tones), and finally inverted (1 - v) if ApplyInversion
    /// is set. Brightness 0, contrast 1, gamma 1 without inversion leaves values unchanged.
    /// </summary>
    public class BCGIExecutor
    {
        public BCGIExecutor(double brightness, double contrast, double gamma, bool applyInversion)
        {
            if (gamma <= 0.0 || double.IsNaN(gamma))
                throw new ArgumentOutOfRangeException(nameof(gamma), gamma, "Gamma must be positive.");
            Brightness = brightness;
            Contrast = contrast;
            Gamma = gamma;
            ApplyInversion = applyInversion;
        }

        public double Brightness { get; }

        public double Contrast { get; }

        public double Gamma { get; }

        public bool ApplyInversion { get; }

        public double ApplyToNormalizedValue(double value)
        {
            var v = Clamp(value);
            v = (v - 0.5) * Contrast + 0.5 + Brightness;
            v = Clamp(v);
            if (Gamma != 1.0)
                v = Math.Pow(v, 1.0 / Gamma);
            if (ApplyInversion)
                v = 1.0 - v;
            return v;
        }

        private static double Clamp(double value)
        {
            if (double.IsNaN(value))
                return 0.0;
            return value < 0.0 ? 0.0 : (value > 1.0 ? 1.0 : value);
        }
    }
}
