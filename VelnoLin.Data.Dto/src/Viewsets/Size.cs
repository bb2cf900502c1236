using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Viewsets
{
    /// <summary>
    /// A size in viewset coordinates.
    /// </summary>
    public class Size
    {
        public virtual double Width { get; set; }

        public virtual double Height { get; set; }
    }
}
