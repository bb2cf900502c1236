using System;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// A patch of the acquisition info of a medium as read from import data.
    /// </summary>
    public class AcquisitionInfoPatchImportInfo
    {
        public Guid AffectedMediaGuid { get; set; }

        public bool OrientationMarkersBurnedIn { get; set; }

        /// <summary>The header of <see cref="Pixels"/>.</summary>
        public RasterImageHeader Header { get; set; }

        public byte[] Pixels { get; set; }
    }
}
