
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// An angle measurement annotation.
    /// </summary>
    public interface IAngleMeasurementModel : IWidgetAnnotationModel
    {
        /// <summary>
        /// The measured angle in degrees.
        /// </summary>
        double Angle { get; }
    }
}
