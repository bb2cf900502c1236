using System;
using System.Windows;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// A paper size a printer supports: its name, its size and the part of it the printer can
    /// print on, in device independent units (1/96 inch). Two paper sizes are equal when name and
    /// size are equal.
    /// </summary>
    public sealed class PaperSize : IEquatable<PaperSize>
    {
        public PaperSize(string name, double width, double height)
            : this(name, width, height, new Size(width, height))
        {
        }

        public PaperSize(string name, double width, double height, Size printableArea)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentOutOfRangeException(width < 0 ? nameof(width) : nameof(height), "A paper size cannot be negative.");
            }

            Name = name;
            Width = width;
            Height = height;
            PrintableArea = printableArea;
        }

        public string Name { get; }

        public double Width { get; }

        public double Height { get; }

        public Size PrintableArea { get; }

        public Size Size => new Size(Width, Height);

        public static implicit operator Size(PaperSize paperSize)
        {
            return paperSize == null ? Size.Empty : paperSize.Size;
        }

        public bool Equals(PaperSize other)
        {
            return other != null && string.Equals(Name, other.Name) && Width.Equals(other.Width) && Height.Equals(other.Height);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PaperSize);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((Name?.GetHashCode() ?? 0) * 397) ^ Width.GetHashCode() ^ (Height.GetHashCode() * 31);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
