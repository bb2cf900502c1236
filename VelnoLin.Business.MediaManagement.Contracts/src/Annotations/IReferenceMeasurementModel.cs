
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A length measurement used as reference to calibrate other measurements.
    /// </summary>
    public interface IReferenceMeasurementModel : IAnnotationModel
    {
        double Length { get; }

        double? AutoCal { get; }

        void Adjust(double factor);
    }
}
