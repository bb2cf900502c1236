using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame
{
    /// <summary>
    /// A frame showing a 2D raster image.
    /// </summary>
    public interface IMediaFrameRasterImageModel : IMediaFrameModel
    {
        IRasterImageModel RasterImage { get; }

        /// <summary>
        /// The data filter the frame's pixels pass through before display.
        /// </summary>
        IRasterImageSource DataFilter { get; }

        double Rotation { get; set; }

        double FrameRotation { get; }

        double AccomodatedRotation { get; }

        bool CanRotateByAngle(double angle);

        void RotateByAngle(double angle);

        void RotateMediaFrameByAngle(double angle);

        bool CanMirror(AxisAligned2DMirroring mirroring);

        void Mirror(AxisAligned2DMirroring mirroring);
    }
}
