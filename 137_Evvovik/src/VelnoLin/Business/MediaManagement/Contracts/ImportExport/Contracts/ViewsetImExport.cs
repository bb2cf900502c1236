/*
 * Groups viewboxes into one set, with the set's total size, the name of its media descriptor and a
 * scan Guid.
 */
using VelnoLin.Resources;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class ViewsetImExport
    {
        public ViewsetSizeImExport TotalSize { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public List<ViewboxImExport> ViewBoxes { get; set; }

        public string AssociatedMediaDescriptorName { get; set; }

        public Guid FmxScanGuid { get; set; }
    }

}
