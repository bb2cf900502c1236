/*
 * Holds a panorama region and a patient pose. Both are set once in the constructor and exposed
 * only through get-only properties. Neither argument is checked, so null values pass through
 * unchanged.
 */
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    public class PanoramaRegionEditorResult
    {
        private readonly PanoramaRegion _panRegion;
        private readonly Pose3D _patientPose;

        public PanoramaRegionEditorResult(PanoramaRegion panRegion, Pose3D patientPose)
        {
            _panRegion = panRegion;
            _patientPose = patientPose;
        }

        public PanoramaRegion PanRegion
        {
            get
            {
                return _panRegion;
            }
        }

        public Pose3D PatientPose
        {
            get
            {
                return _patientPose;
            }
        }
    }
}
