using System;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// A patch of the acquisition info of a medium as read from import data.
    /// </summary>
    public class AcquisitionInfoPatchImportInfo
    {
        public Guid AffectedMediaGuid { get; set; }

        public bool OrientationMarkersBurnedIn { get; set; }

        public SerializableRasterImageHeader Header { get; set; }

        public byte[] Pixels { get; set; }
    }
}
