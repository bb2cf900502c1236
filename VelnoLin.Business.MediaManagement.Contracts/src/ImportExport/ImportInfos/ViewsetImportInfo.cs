using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    /// <summary>
    /// A viewset as read from import data.
    /// </summary>
    public class ViewsetImportInfo
    {
        public string AssociatedMediaDescriptorName { get; set; }

        public ViewsetSizeImportInfo TotalSize { get; set; }

        public List<ViewboxImportInfo> ViewBoxes { get; set; }

        public Guid FmxScanGuid { get; set; }
    }
}
