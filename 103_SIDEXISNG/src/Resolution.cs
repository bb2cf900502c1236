using System;
using System.Xml.Serialization;

namespace SIDEXISNG
{
    /// <summary>
    /// Used to describe a resolution of a printer
    /// </summary>
    [Serializable]
    public class Resolution
    {
        /// <summary>
        /// Name of the Resolution
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// X-dimension of the resolution
        /// </summary>
        public int X { get; set; }
        
        /// <summary>
        /// Y-dimension of the resolution
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// Provides information about the object instance.
        /// </summary>
        /// <returns>String containing information about the Resolution</returns>
        public override string ToString()
        {
            // The label says Location, but the two values printed are the X and Y of the
            // resolution, e.g. "Name: High; Location: (600, 600)".
            return String.Format("Name: {0}; Location: ({1}, {2})", Name, X, Y);
        }
    }
}
