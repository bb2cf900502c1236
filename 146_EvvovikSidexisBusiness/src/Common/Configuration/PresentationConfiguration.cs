/*
 * Holds presentation settings as a versionable configuration: the ceph projection type and the
 * focus-point line thickness, both plain get/set properties, with TypeIdentifier returning a fixed
 * name.
 */
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Configuration
{
    public class PresentationConfiguration : IVersionableConfiguration
    {
        private CephProjectionType _cephProjectionType;
        private int _focusPointLineThickness;

        public PresentationConfiguration()
        {
            // New instances start with a line thickness of 2 and the AP projection.
            FocusPointLineThickness = 2;
            CephProjectionType = CephProjectionType.AP;
        }

        public CephProjectionType CephProjectionType
        {
            get => _cephProjectionType;
            set => _cephProjectionType = value;
        }


        public string TypeIdentifier => "PresentationConfiguration";

        public int FocusPointLineThickness
        {
            get => _focusPointLineThickness;
            set => _focusPointLineThickness = value;
        }
    }
}
