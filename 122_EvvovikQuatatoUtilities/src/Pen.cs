/*
 * Holds how a line is stroked: an ArgbColor, a WPF DashStyle and a thickness, all settable after
 * construction. The constructors that take no dash style use DashStyles.Solid, and the one taking
 * a WPF Color wraps it in an ArgbColor first.
 */
using System;
using System.Windows.Media;

namespace Evvovik.Quatato.Utilities
{
    public struct Pen : IEquatable<Pen>
    {
        private ArgbColor _color;
        private double _thickness;
        private DashStyle _dashStyle;

        public Pen(ArgbColor color, DashStyle dashStyle, Double thickness)
        {
            _color = color;
            _dashStyle = dashStyle;
            _thickness = thickness;
        }

        public Pen(Color color, Double thickness)
            : this(new ArgbColor(color), DashStyles.Solid, thickness)
        {
        }

        public Pen(ArgbColor color, Double thickness)
            : this(color, DashStyles.Solid, thickness)
        {
        }

        public double Thickness
        {
            get { return _thickness; }
            set { _thickness = value; }
        }

        public ArgbColor Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public DashStyle DashStyle
        {
            get { return _dashStyle; }
            set { _dashStyle = value; }
        }


        /// <summary>
        /// The pens are equal only when all three values match. Color uses ArgbColor.Equals.
        /// Thickness is compared exactly, so a NaN thickness never matches. The dash style uses !=,
        /// which compares DashStyle references.
        /// </summary>
        public bool Equals(Pen other)
        {
            if (!_color.Equals(other.Color)) return false;
            if (_thickness != other.Thickness) return false;
            if (_dashStyle != other.DashStyle) return false;
            return true;
        }
    }
}
