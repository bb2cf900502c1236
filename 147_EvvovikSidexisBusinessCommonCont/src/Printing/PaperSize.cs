/*
 * Named paper format holding the full sheet size and its printable area; only Size can be changed
 * after construction.
 */
using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.Printing
{
    public class PaperSize
    {
        public PaperSize(string name, Size size, Size printableArea)
        {
            Name = name;
            Size = size;
            PrintableArea = printableArea;
        }

        public string Name { get; }
        public Size Size { get; set; }
        public Size PrintableArea { get; }
    }
}
