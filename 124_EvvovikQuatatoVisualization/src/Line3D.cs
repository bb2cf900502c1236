/*
 * Stores a 3D segment with a WPF color. Point3D and Color are value types, so changing a copy that
 * a getter returned doesn't alter the line; assign the whole property instead.
 */
#region Using

using System.Windows.Media;
using System.Windows.Media.Media3D;

#endregion Using

namespace Evvovik.Quatato.Visualization
{
    public class Line3D
    {
        private Color _color;
        private Point3D _end;
        private Point3D _start;

        public Point3D Start
        {
            get { return _start; }
            set { _start = value; }
        }

        public Point3D End
        {
            get { return _end; }
            set { _end = value; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
