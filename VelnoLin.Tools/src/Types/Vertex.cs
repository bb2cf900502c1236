using System.Windows.Media.Media3D;

namespace VelnoLin.Tools.Types
{
    /// <summary>A mesh vertex: its position and its texture coordinate.</summary>
    public struct Vertex
    {
        public Vertex(Vector3D position, TextureMapping textureMapping)
        {
            Position = position;
            TextureMapping = textureMapping;
        }

        public Vector3D Position { get; }

        public TextureMapping TextureMapping { get; }
    }
}
