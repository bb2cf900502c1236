
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A length measurement used as reference to calibrate other measurements.
    /// </summary>
    public interface IReferenceMeasurementModel : ILengthMeasurementModelBase
    {

        /// <summary>
        /// The unit Length is given in (before calibration).
        /// </summary>
        LogicalUnit OriginalUnit { get; }

        double? AutoCal { get; }

        void Adjust(double factor);
    }
}
