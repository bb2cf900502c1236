namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A float image (see <see cref="Image2DCli{T}"/>).
    /// </summary>
    public class Image2DFloatCli : Image2DCli<float>
    {
        public Image2DFloatCli(int width, int height)
            : base(width, height)
        {
        }
    }
}
