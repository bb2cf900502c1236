namespace VelnoLin.Tools.Types
{
    /// <summary>The texture coordinate (U, V) of a mesh vertex.</summary>
    public struct TextureMapping
    {
        public TextureMapping(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }

        public double V { get; }
    }
}
