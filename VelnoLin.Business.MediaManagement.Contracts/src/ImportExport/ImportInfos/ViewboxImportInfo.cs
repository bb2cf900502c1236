using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// One box of a viewset as read from import data.
    /// </summary>
    public class ViewboxImportInfo
    {
        public ViewboxRectImportInfo Frame { get; set; }

        public string AnatomicRegion { get; set; }

        public string MediaDescriptorLogicalName { get; set; }

        public int OrderPosition { get; set; }

        public int? SensorRotation { get; set; }

        public Guid AssociatedImageGuid { get; set; }
    }
}
