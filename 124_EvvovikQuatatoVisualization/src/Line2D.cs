/*
 * Stores a 2D segment as two WPF Points; Point is a value type, so editing a returned Start or End
 * leaves the stored segment unchanged.
 */
#region Using

using System.Windows;

#endregion Using

namespace Evvovik.Quatato.Visualization
{
    public class Line2D
    {
        private Point _end;
        private Point _start;

        public Point Start
        {
            get { return _start; }
            set { _start = value; }
        }

        public Point End
        {
            get { return _end; }
            set { _end = value; }
        }
    }
}
