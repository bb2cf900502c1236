using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// How a measured raw length (in the frame's content units) is shown: the logical unit and the
    /// factor from raw to that unit (e.g. the calibration found by a reference measurement).
    /// </summary>
    public sealed class LengthUnit : IEquatable<LengthUnit>
    {
        public LengthUnit(LogicalUnit logicalUnit, double rawToPhysicalFactor)
        {
            if (double.IsNaN(rawToPhysicalFactor) || double.IsInfinity(rawToPhysicalFactor) || rawToPhysicalFactor <= 0)
                throw new ArgumentOutOfRangeException(nameof(rawToPhysicalFactor), rawToPhysicalFactor, "The factor must be a positive number.");

            LogicalUnit = logicalUnit;
            RawToPhysicalFactor = rawToPhysicalFactor;
        }

        public LogicalUnit LogicalUnit { get; }

        public double RawToPhysicalFactor { get; }

        public double MapRawToPhysical(double raw) => raw * RawToPhysicalFactor;

        public double MapPhysicalToRaw(double physical) => physical / RawToPhysicalFactor;

        public bool Equals(LengthUnit other) => other != null && LogicalUnit == other.LogicalUnit && RawToPhysicalFactor.Equals(other.RawToPhysicalFactor);

        public override bool Equals(object obj) => Equals(obj as LengthUnit);

        public override int GetHashCode() => ((int)LogicalUnit * 397) ^ RawToPhysicalFactor.GetHashCode();

        public override string ToString() => $"{RawToPhysicalFactor} {LogicalUnit} per unit";
    }
}
