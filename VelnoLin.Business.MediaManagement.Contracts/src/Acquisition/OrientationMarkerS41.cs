
namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    public class OrientationMarkerS41
    {
    }
}
