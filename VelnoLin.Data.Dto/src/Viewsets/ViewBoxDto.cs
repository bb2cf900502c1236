using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Viewsets
{
    /// <summary>
    /// One box of a viewset: where it lies, which medium kind it takes and which image fills it.
    /// </summary>
    public class ViewBoxDto
    {
        public virtual Rect Frame { get; set; }

        public virtual string AnatomicRegion { get; set; }

        public virtual string MediaDescriptorLogicalName { get; set; }

        public virtual int OrderPosition { get; set; }

        public virtual int? SensorRotation { get; set; }

        public virtual Guid AssociatedImageGuid { get; set; }
    }
}
