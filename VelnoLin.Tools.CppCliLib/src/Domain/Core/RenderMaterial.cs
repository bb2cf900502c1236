using System.Windows.Media;

namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// Surface material of a rendered model (Phong terms).
    /// </summary>
    public class RenderMaterial
    {
        public RenderMaterial()
        {
            // The defaults are white diffuse and specular, no ambient or emissive light, and a
            // specular power of 20.
            Ambient = Colors.Black;
            Diffuse = Colors.White;
            Specular = Colors.White;
            Emissive = Colors.Black;
            SpecularPower = 20.0;
        }

        public Color Ambient { get; set; }

        public Color Diffuse { get; set; }

        public Color Specular { get; set; }

        public Color Emissive { get; set; }

        public double SpecularPower { get; set; }

        /// <summary>
        /// Every member is a value type (Color is a struct), so the shallow copy shares nothing
        /// with the original.
        /// </summary>
        public RenderMaterial Clone() => (RenderMaterial)MemberwiseClone();
    }
}
