using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Presentation.Model.Contracts.IDataTypes
{
    /// <summary>
    /// Hands the volume a volume frame view model shows on to the view that renders it; each frame
    /// view model makes its own adapter.
    /// </summary>
    public interface IVolumeModelAdapter
    {
        /// <summary>The volume shown; null while the frame shows none.</summary>
        IVolumeModel Volume { get; set; }
    }
}
