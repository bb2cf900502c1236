using System.Windows;

namespace Evvovik.Api.Common.V2.Printing
{
    /// <summary>
    /// Defines a paper size.
    /// </summary>
    public class PaperSize
    {
        /// <summary>
        /// Creates an instance of the <see cref="PaperSize"/> class.
        /// </summary>
        /// <param name="name">The name of the paper size.</param>
        /// <param name="size">The size of the paper.</param>
        /// <param name="printableArea">The printable area for the pages of the paper size.</param>
        /// <returns>An instance of the <see cref="PaperSize"/> class.</returns>
        public PaperSize(string name, Size size, Size printableArea)
        {
            // Neither size is checked, so a printable area larger than the paper is stored as
            // given.
            Name = name;
            Size = size;
            // All three properties have public setters, so a PaperSize shared between printers can
            // be changed from either.
            PrintableArea = printableArea;
        }

        /// <summary>
        /// Gets or sets the name of the paper size.
        /// </summary>
        /// <value>
        /// The name of the paper size.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the size of the paper.
        /// </summary>
        /// <value>
        /// The size of the paper.
        /// </value>
        public Size Size { get; set; }

        /// <summary>
        /// Gets or sets the printable area for the pages of the paper size.
        /// </summary>
        /// <value>
        /// The printable area for the pages of the paper size.
        /// </value>
        public Size PrintableArea { get; set; }
    }
}
