/*
 * Carries an identifier, a flag for burned-in orientation markers and a raster header that stays
 * null until one is set.
 */
using System;
using System.Xml.Serialization;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class AcquisitionInfoPatchImExport
    {
        public Guid Guid { get; set; }
        public bool OrientationMarkersBurnedIn { get; set; } = false;
        public RasterImageHeaderImExport Header { get; set; } = null;
    }
}
