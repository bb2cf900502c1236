using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    /// <summary>
    /// POCO class representing the most important business information of a CliniAware 3D CadCamCase to be used in the Planning 5.
    /// </summary>
    public class CadCamCaseInfo : MediaInfo
    {
        /// <summary>
        /// SixdAvailable and JawInfo are set only in the constructor, but ViewInfo is filled in
        /// afterwards.
        /// </summary>
        private readonly bool _sixdAvailable;
        private readonly IList<ScanRegion> _jawInfo;
        private CadCamCaseViewInfo _viewInfo;

        internal CadCamCaseInfo(bool sixdAvailable, IList<ScanRegion> jawInfo, Guid guid, string name, DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid) : base(guid, name, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
            _sixdAvailable = sixdAvailable;
            // The list is stored as given, not copied, so changes the caller makes to it are
            // visible through JawInfo. It may also be null.
            _jawInfo = jawInfo;
        }

        /// <summary>
        /// Gets a value indicating whether the case has 6dAlignment data.
        /// </summary>
        public bool SixdAvailable => _sixdAvailable;

        /// <summary>
        /// Gets the technological information (e.g. Origin) about the jaw geometries.
        /// </summary>
        public IList<ScanRegion> JawInfo => _jawInfo;

        /// <summary>
        /// Gets the cached view information about the case.
        /// </summary>
        public CadCamCaseViewInfo ViewInfo
        {
            // This stays null until SupplyViewInformation is called, so callers must handle a
            // missing value.
            get => _viewInfo;
            private set => _viewInfo = value;
        }

        /// <summary>
        /// Each call replaces any earlier view info and does not merge with it. Passing null clears
        /// it.
        /// </summary>
        internal void SupplyViewInformation(CadCamCaseViewInfo viewInfo) => ViewInfo = viewInfo;
    }
}
