using System;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace SIDEXISNG
{
    /// <summary>
    /// This class is used to describe the printable area of a sheet.  Most printers have to
    /// leave a small gap from the edge of the paper in order to safely print.  This class
    /// describes the printable area in terms of whether it's on the vertical or horizontal,
    /// and where the printable area is.  
    /// </summary>
    [Serializable]
    public class PrintableArea
    {
        private string _width;
        private string _height;

        /// <summary>
        /// The location of the Printable area of a sheet, in pixels.
        /// </summary>
        public System.Windows.Point Location { get; set; }
        
        /// <summary>
        /// The width of the Printable area of a sheet, in pixels
        /// </summary>
        public string Width
        {
            // Unlike PaperSize, there is no constructor here, so this returns null until the
            // setter has run once.
            get { return _width; }
            // Null or empty input is stored as "0"; non-numeric text is not rejected.
            set { _width = string.IsNullOrEmpty(value) ? "0" : value; }
        }

        /// <summary>
        /// The height of the Printable area of a sheet, in pixels
        /// </summary>
        public string Height
        {
            get { return _height; }
            // Same normalisation as Width; null is returned only if the setter never ran.
            set { _height = !string.IsNullOrEmpty(value) ? value : "0"; }
        }

        /// <summary>
        /// Returns some information about the object instance.
        /// </summary>
        /// <returns>A string describing the PrintableArea</returns>
        public override string ToString()
        {
            // Location is a struct, so an unset Location prints as (0, 0) while Width and Height
            // may print empty if never set.
            return String.Format("Location: ({0}, {1}); Size: ({2}, {3})", Location.X, Location.Y, Width, Height);
        }
    }
}
