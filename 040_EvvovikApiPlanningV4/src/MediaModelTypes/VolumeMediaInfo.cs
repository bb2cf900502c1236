namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    using System;
    using System.Collections.Generic;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Tools.Extensions;

    /// <summary>
    ///     Represents a meta information class for a volume.
    /// </summary>
    /// <seealso cref="Evvovik.Api.Planning.V4.MediaModelTypes.MediaInfo" />
    public sealed class VolumeMediaInfo : MediaInfo
    {
        private VolumeViewInfo viewInfo;

        internal VolumeMediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid) : base(guid, name,
            acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
        {
        }

        /// <summary>
        /// ViewInfo stays null until SupplyViewInformation is called, so callers should check
        /// HasViewInfos first.
        /// </summary>
        public VolumeViewInfo ViewInfo
        {
            get => viewInfo;
            private set
            {
                viewInfo = value;
            }
        }

        public bool HasViewInfos => ViewInfo != null;

        /// <summary>
        /// Each call replaces any earlier view info, and passing null clears it so HasViewInfos
        /// becomes false.
        /// </summary>
        internal void SupplyViewInformation(VolumeViewInfo viewInfo)
        {
            ViewInfo = viewInfo;
        }
    }
}
