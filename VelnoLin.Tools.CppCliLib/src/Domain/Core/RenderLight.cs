using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// A directional light source that renderers use to light fragments (Phong terms).
    /// </summary>
    public class RenderLight
    {
        public RenderLight()
        {
            Direction = new Vector3D(0, 0, -1);
            Ambient = Colors.Black;
            Diffuse = Colors.White;
            Specular = Colors.White;
        }

        public Vector3D Direction { get; set; }

        public Color Ambient { get; set; }

        public Color Diffuse { get; set; }

        public Color Specular { get; set; }
    }
}
