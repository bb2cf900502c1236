
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// An angle measurement annotation.
    /// </summary>
    public interface IAngleMeasurementModel : IAnnotationModel
    {
    }
}
