namespace VelnoLin.Tools.CppCliLib
{
    /// <summary>
    /// A 16-bit gray image (see <see cref="Image2DCli{T}"/>).
    /// </summary>
    public class Image2DUShortCli : Image2DCli<ushort>
    {
        public Image2DUShortCli(int width, int height)
            : base(width, height)
        {
        }
    }
}
