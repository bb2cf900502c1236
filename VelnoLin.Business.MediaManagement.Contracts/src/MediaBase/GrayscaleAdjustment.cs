using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// The gray value window of a volume: its center and width relative to the volume's value
    /// range (0..1), and the shift applied to the bone reference value.
    /// </summary>
    public sealed class GrayscaleAdjustment : IEquatable<GrayscaleAdjustment>
    {
        public GrayscaleAdjustment(double relativeCenter, double relativeWidth, double boneShiftValue)
        {
            RelativeCenter = relativeCenter;
            RelativeWidth = relativeWidth;
            BoneShiftValue = boneShiftValue;
        }

        public double RelativeCenter { get; }

        public double RelativeWidth { get; }

        public double BoneShiftValue { get; }

        public bool Equals(GrayscaleAdjustment other) =>
            other != null && RelativeCenter.Equals(other.RelativeCenter) && RelativeWidth.Equals(other.RelativeWidth) && BoneShiftValue.Equals(other.BoneShiftValue);

        public override bool Equals(object obj) => Equals(obj as GrayscaleAdjustment);

        public override int GetHashCode()
        {
            unchecked
            {
                return (RelativeCenter.GetHashCode() * 397 ^ RelativeWidth.GetHashCode()) * 397 ^ BoneShiftValue.GetHashCode();
            }
        }

        public override string ToString() => $"Grayscale(center {RelativeCenter}, width {RelativeWidth}, bone shift {BoneShiftValue})";
    }
}
