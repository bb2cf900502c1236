
namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    /// <summary>
    /// A length measurement the user draws on a frame.
    /// </summary>
    public interface ILengthMeasurementModel : ILengthMeasurementModelBase
    {
    }
}
