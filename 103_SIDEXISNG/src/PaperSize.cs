using System;
using System.Printing;
using System.Xml.Serialization;
using System.Windows;

namespace SIDEXISNG
{
    /// <summary>
    /// This class is used to represent information about a physical piece of paper.
    /// </summary>
    [Serializable]
    public class PaperSize
    {
        private string _width;
        private string _height;

        public PaperSize()
        {
            // Width and Height go through their setters, so they start as "0" rather than null;
            // Descriptor, Kind and PrintableArea stay null until set.
            Width = "0";
            Height = "0";
            // The implicit conversion from bool creates the wrapper, so Landscape is never null on
            // a new instance and reads back as FALSE.
            Landscape = false;
            Material = "Paper";
        }

        /// <summary>
        /// Determines how the Printer is represented in the output control.
        /// </summary>
        public string Descriptor { get; set; }
        
        /// <summary>
        /// Determines whether the printer can only print in landscape orientation.
        /// </summary>
        public UpperCaseBool Landscape { get; set; }
        
        /// <summary>
        /// Used to classify the size of the paper in a standard way (ie, A4, Letter, etc)
        /// </summary>
        public string Kind { get; set; }

        /// <summary>
        /// Width of the paper in pixels
        /// </summary>
        public string Width
        {
            get { return _width; }
            // Null or empty input becomes "0", so the getter never returns null or an empty
            // string; any other text, numeric or not, is kept as given.
            set { _width = string.IsNullOrEmpty(value) ? "0" : value; }
        }

        /// <summary>
        /// Height of the paper in pixels
        /// </summary>
        public string Height
        {
            get { return _height; }
            // Same rule as Width: null or empty is stored as "0".
            set { _height = !string.IsNullOrEmpty(value) ? value : "0"; }
        }

        /// <summary>
        /// Represents the printable area of a piece of paper.  Each printer has different
        /// hardware limitations where they can no longer print outside a certain region 
        /// of the paper.
        /// </summary>
        public PrintableArea PrintableArea { get; set; }

        /// <summary>
        /// Makeup of the media (Film, Photopaper, paper, rotable...)
        /// </summary>
        public string Material { get; set; }

        /// <summary>
        /// Log window information
        /// </summary>
        /// <returns>String containing Descriptor and Dimensions in pixels</returns>
        public override string ToString()
        {
            // Uses the stored text unparsed, e.g. Descriptor "A4" with 2480 by 3508 gives "A4 --
            // 2480x3508 pixels"; a null Descriptor prints as empty.
            return Descriptor + " -- " + Width + "x" + Height + " pixels";
        }
    }
}
