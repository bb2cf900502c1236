
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A 2D raster image medium.
    /// </summary>
    public interface IRasterImageModel : IMediaBaseModel
    {
        double Rotation { get; set; }

        IOwsRasterImage MirrorAndRotate();
    }
}
