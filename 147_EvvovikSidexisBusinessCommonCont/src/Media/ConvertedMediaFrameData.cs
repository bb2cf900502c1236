/*
 * Mutable settings for one displayed media frame: the visible rectangle and zoom, padding,
 * brightness, contrast, gamma and a lookup table, the source image size in pixels, its pixels per
 * meter on each axis, and a second rectangle held in the Vi-prefixed properties.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Media
{
    public class ConvertedMediaFrameData
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Zoom { get; set; }
        public int Padding { get; set; }
        public double Brightness { get; set; }
        public double Contrast { get; set; }
        public double Gamma { get; set; }
        public ushort[] EffectiveLUT { get; set; }
        public long ImageWidth { get; set; }
        public long ImageHeight { get; set; }
        public double XPixelPerMeter { get; set; }
        public double YPixelPerMeter { get; set; }
        public double ViX { get; set; }
        public double ViY { get; set; }
        public double ViWidth { get; set; }
        public double ViHeight { get; set; }
    }
}
