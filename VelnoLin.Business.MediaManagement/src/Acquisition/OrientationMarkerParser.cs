using System.Collections.Generic;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>
    /// Derives the orientation markers of classic images that recorded none, from their take type:
    /// panorama ("XP") and cephalometric ("XC") images are shown in radiological view, so the
    /// patient's right ("R") is at the top left and the left ("L") at the top right. Other take
    /// types get no markers.
    /// </summary>
    public static class OrientationMarkerParser
    {
        /// <summary>Program ids (lower 12 bits) of the cephalometric programs that image the patient laterally (no L/R view).</summary>
        private static readonly HashSet<int> LateralCephPrograms = new HashSet<int> { 40, 41 };

        public static IEnumerable<OrientationMarker> Parse(int programId, ushort? imageWidth, string regio, string type, bool isBurnedIn)
        {
            if (type != "XP" && type != "XC")
                return new OrientationMarker[0];
            if (type == "XC" && LateralCephPrograms.Contains(programId))
                return new OrientationMarker[0];
            return new[]
            {
                new OrientationMarker { IsBurnedIn = isBurnedIn, LogicalPosition = Alignment2D.TopLeft, LRMark = "R" },
                new OrientationMarker { IsBurnedIn = isBurnedIn, LogicalPosition = Alignment2D.TopRight, LRMark = "L" }
            };
        }
    }
}
