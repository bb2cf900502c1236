/*
 * Holds a single settable three-dimensional point and nothing else.
 */
namespace Evvovik.Business.MediaCompare
{
    class FocusPointRoiPosOnSyncStart
    {
        public System.Windows.Media.Media3D.Point3D RoiPos { get; set; }
    }
}
