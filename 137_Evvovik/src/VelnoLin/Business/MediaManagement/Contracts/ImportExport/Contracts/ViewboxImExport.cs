/*
 * Describes one viewbox: its frame rectangle, anatomic region, descriptor name and position in
 * order, plus the image it points to by Guid.
 */
using VelnoLin.Resources;
using System;
using System.Xml.Serialization;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class ViewboxImExport
    {
        public ViewboxRectImExport Frame { get; set; }

        public string AnatomicRegion { get; set; }

        public string MediaDescriptorLogicalName { get; set; }

        public int OrderPosition { get; set; }
        /// <summary>
        /// Nullable, so a missing rotation stays distinct from a rotation of zero.
        /// </summary>
        public int? SensorRotation { get; set; }

        public Guid AssociatedImageGuid { get; set; }
    }
}
