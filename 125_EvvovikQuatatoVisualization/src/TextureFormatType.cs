/*
 * Texture pixel formats: 8- or 16-bit gray, color, color with alpha.
 */
namespace Evvovik.Quatato.Visualization
{
    public enum TextureFormatType
    {
        Gray8,
        Gray16,
        Color,
        ColorAlpha
    }
}
