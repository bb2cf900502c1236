using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SIDEXISNG
{
    /// <summary>
    /// Used to describe information about a printer
    /// </summary>
    [Serializable]
    public class Printer
    {
        /// <summary>
        /// The Name is used to identify a Printer.  The Name must be unique to the List of
        /// printers.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Specifies where the Printer is located
        /// </summary>
        [XmlAttribute("port")]
        public string Port { get; set; }

        /// <summary>
        ///Specifies the resolutions of the printer.  This is an ordered list, starting with
        /// the Highest Resolution to the lowest.
        /// </summary>
        public Resolution[] Resolutions { get; set; }

        /// <summary>
        /// Represents the paper sizes supported by the printer.  Each PaperSize describes the physical
        /// size of the paper needed by the printer, in pixels.
        /// </summary>
        public PaperSize[] PaperSizes { get; set; }

        /// <summary>
        /// Represents whether the printer supports color printing or not.
        /// </summary>
        public UpperCaseBool ColorPrinter { get; set; }

        /// <summary>
        /// Represents whether this is the default printer
        /// </summary>
        public UpperCaseBool DefaultPrinter { get; set; }

        /// <summary>
        /// Describes the type of printer being used (ie, B&amp;W, Color)
        /// </summary>
        public string PrinterClass { get; set; }

        /// <summary>
        /// Unique number for identifying the printer
        /// </summary>
        public Guid Guid { get; set; }
    }
}
