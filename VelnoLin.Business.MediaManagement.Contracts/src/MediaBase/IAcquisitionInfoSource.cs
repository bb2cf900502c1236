using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// The source the acquisition info of a medium is read from.
    /// </summary>
    public interface IAcquisitionInfoSource
    {
        object RawAcquisitionInfo { get; }

        IAcquisitionInfo AcquisitionInfo { get; }

        /// <summary>The image as acquired, before the device's view filters; null if it was not kept.</summary>
        OwsRasterImage UnfilteredImage { get; }
    }
}
