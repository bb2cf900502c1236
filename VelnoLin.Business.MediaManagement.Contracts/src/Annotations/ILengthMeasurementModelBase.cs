
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A length measurement annotation.
    /// </summary>
    public interface ILengthMeasurementModelBase : IWidgetAnnotationModel
    {
        double Length { get; }

        LengthUnit LengthUnit { get; }
    }
}
