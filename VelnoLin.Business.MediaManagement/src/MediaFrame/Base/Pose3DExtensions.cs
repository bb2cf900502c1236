using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// Poses that may be unknown (a volume's patient pose).
    /// </summary>
    public static class Pose3DExtensions
    {
        /// <summary>The inverse pose; null stays null (no pose known).</summary>
        public static Pose3D? Inverse(this Pose3D? pose)
        {
            return pose?.Inverse();
        }
    }
}
