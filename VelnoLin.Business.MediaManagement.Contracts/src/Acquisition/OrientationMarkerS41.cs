using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>The orientation marker recorded by the acquisition: where it is shown and its text (e.g. "L").</summary>
    public class OrientationMarkerS41
    {
        public Alignment2D LogicalPosition { get; set; }

        public string LRMark { get; set; }
    }
}
