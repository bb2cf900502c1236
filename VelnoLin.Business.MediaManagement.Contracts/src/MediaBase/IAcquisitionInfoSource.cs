
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// The source the acquisition info of a medium is read from.
    /// </summary>
    public interface IAcquisitionInfoSource
    {
        object RawAcquisitionInfo { get; }
    }
}
