using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Viewsets
{
    /// <summary>
    /// A rectangle in viewset coordinates.
    /// </summary>
    public class Rect
    {
        public virtual double X { get; set; }

        public virtual double Y { get; set; }

        /// <summary>
        /// Width and Height are not checked, so negative sizes are accepted.
        /// </summary>
        public virtual double Width { get; set; }

        public virtual double Height { get; set; }
    }
}
