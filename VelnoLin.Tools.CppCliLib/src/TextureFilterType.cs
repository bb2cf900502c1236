namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// How a texture is sampled when magnified, minified or between mip levels.
    /// </summary>
    public enum TextureFilterType
    {
        None = 0,
        Point = 1,
        Linear = 2,
        Anisotropic = 3
    }
}
