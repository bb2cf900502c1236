using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;

namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// holds all references to extended MF model
    /// </summary>
    public interface IMediaFrameHelper
    {
        /// <summary>
        /// optional 2d Image
        /// </summary>
        IMediaFrameRasterImageModel MediaFrame2DRasterImageModel { get; }

        /// <summary>
        /// optional vol Model for 3d
        /// </summary>
        IMediaFrameVol3DModel MediaFrame3DModel { get; }

        /// <summary>
        /// optional slice model if slice given
        /// </summary>
        IMediaFrameVolSliceModel MediaFrame3DSliceModel { get; }
    }
}
