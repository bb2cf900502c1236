
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A length measurement annotation.
    /// </summary>
    public interface ILengthMeasurementModelBase : IAnnotationModel
    {
        double Length { get; }

        LengthUnit LengthUnit { get; }
    }
}
