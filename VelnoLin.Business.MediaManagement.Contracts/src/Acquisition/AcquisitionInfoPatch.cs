
namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// Corrections of the acquisition info of a medium.
    /// </summary>
    public class AcquisitionInfoPatch
    {
        public bool OrientationMarkersBurnedIn { get; set; }

        public SerializableRasterImageHeader Header { get; set; }
    }
}
