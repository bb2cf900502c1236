/*
 * Converts raw pixel buffers into Bgra32 pixel data by reducing each pixel to an 8-bit gray level
 * and looking that level up in a static color table, and also turns color tables into cached
 * one-row bitmaps and into semicolon-separated hex color strings. ApplyPseudoColors delegates to
 * TryApplyPseudoColors, which checks the source and format, derives strides and pixel sizes, and
 * hands off to one of four private colorizers; every colorizer indexes DefaultPseudoColors. The
 * only shared mutable state is the static bitmap cache, which is read and written only inside a
 * lock on the static lock object. The class holds only static members and needs no call order
 * beyond that.
 */
namespace Evvovik.Quatato.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Provides the pseudo colors for the image data.
    /// </summary>
    public abstract class PseudoColorsConverter
    {
        #region Fields

        /// <summary>
        /// The static lock (usually used when reading or setting properties or fields).
        /// </summary>
        private static readonly object _staticLock = new object();

        /// <summary>
        /// The static pseudo colors bitmap cache used for storing all pseudo color maps.
        /// </summary>
        private static readonly Dictionary<string, BitmapSource> _bitmapSourceCache = new Dictionary<string, BitmapSource>();

        /// <summary>
        /// The pseudo colors map used by Sidexis XG.
        /// </summary>
        private static readonly List<ArgbColor> _sidexisXgPseudoColorsMap = new List<ArgbColor>
                                                                                {
                                                                                    new ArgbColor(0xFF, 0x00, 0x00, 0x00),
                                                                                    new ArgbColor(0xFF, 0x4F, 0x00, 0x63),
                                                                                    new ArgbColor(0xFF, 0x4F, 0x02, 0x68),
                                                                                    new ArgbColor(0xFF, 0x4F, 0x03, 0x6C),
                                                                                    new ArgbColor(0xFF, 0x50, 0x05, 0x6F),
                                                                                    new ArgbColor(0xFF, 0x50, 0x07, 0x73),
                                                                                    new ArgbColor(0xFF, 0x50, 0x08, 0x77),
                                                                                    new ArgbColor(0xFF, 0x50, 0x0A, 0x7A),
                                                                                    new ArgbColor(0xFF, 0x50, 0x0B, 0x7E),
                                                                                    new ArgbColor(0xFF, 0x50, 0x0D, 0x81),
                                                                                    new ArgbColor(0xFF, 0x51, 0x0F, 0x85),
                                                                                    new ArgbColor(0xFF, 0x51, 0x10, 0x89),
                                                                                    new ArgbColor(0xFF, 0x51, 0x12, 0x8C),
                                                                                    new ArgbColor(0xFF, 0x51, 0x13, 0x90),
                                                                                    new ArgbColor(0xFF, 0x51, 0x15, 0x94),
                                                                                    new ArgbColor(0xFF, 0x52, 0x17, 0x97),
                                                                                    new ArgbColor(0xFF, 0x52, 0x18, 0x9B),
                                                                                    new ArgbColor(0xFF, 0x52, 0x1A, 0x9F),
                                                                                    new ArgbColor(0xFF, 0x52, 0x1B, 0xA2),
                                                                                    new ArgbColor(0xFF, 0x52, 0x1D, 0xA6),
                                                                                    new ArgbColor(0xFF, 0x52, 0x1F, 0xA9),
                                                                                    new ArgbColor(0xFF, 0x53, 0x20, 0xAD),
                                                                                    new ArgbColor(0xFF, 0x53, 0x22, 0xB1),
                                                                                    new ArgbColor(0xFF, 0x53, 0x23, 0xB3),
                                                                                    new ArgbColor(0xFF, 0x53, 0x26, 0xB4),
                                                                                    new ArgbColor(0xFF, 0x52, 0x28, 0xB5),
                                                                                    new ArgbColor(0xFF, 0x52, 0x2A, 0xB5),
                                                                                    new ArgbColor(0xFF, 0x51, 0x2C, 0xB6),
                                                                                    new ArgbColor(0xFF, 0x51, 0x2E, 0xB7),
                                                                                    new ArgbColor(0xFF, 0x51, 0x30, 0xB8),
                                                                                    new ArgbColor(0xFF, 0x50, 0x32, 0xB9),
                                                                                    new ArgbColor(0xFF, 0x50, 0x34, 0xB9),
                                                                                    new ArgbColor(0xFF, 0x4F, 0x36, 0xBA),
                                                                                    new ArgbColor(0xFF, 0x4F, 0x38, 0xBB),
                                                                                    new ArgbColor(0xFF, 0x4F, 0x3A, 0xBC),
                                                                                    new ArgbColor(0xFF, 0x4E, 0x3C, 0xBD),
                                                                                    new ArgbColor(0xFF, 0x4E, 0x3E, 0xBD),
                                                                                    new ArgbColor(0xFF, 0x4D, 0x40, 0xBE),
                                                                                    new ArgbColor(0xFF, 0x4D, 0x42, 0xBF),
                                                                                    new ArgbColor(0xFF, 0x4D, 0x44, 0xC0),
                                                                                    new ArgbColor(0xFF, 0x4C, 0x46, 0xC1),
                                                                                    new ArgbColor(0xFF, 0x4C, 0x48, 0xC1),
                                                                                    new ArgbColor(0xFF, 0x4B, 0x4A, 0xC2),
                                                                                    new ArgbColor(0xFF, 0x4B, 0x4B, 0xC3),
                                                                                    new ArgbColor(0xFF, 0x49, 0x4D, 0xC0),
                                                                                    new ArgbColor(0xFF, 0x47, 0x4F, 0xBE),
                                                                                    new ArgbColor(0xFF, 0x45, 0x51, 0xBC),
                                                                                    new ArgbColor(0xFF, 0x44, 0x52, 0xBA),
                                                                                    new ArgbColor(0xFF, 0x42, 0x54, 0xB8),
                                                                                    new ArgbColor(0xFF, 0x40, 0x56, 0xB6),
                                                                                    new ArgbColor(0xFF, 0x3E, 0x58, 0xB4),
                                                                                    new ArgbColor(0xFF, 0x3D, 0x59, 0xB2),
                                                                                    new ArgbColor(0xFF, 0x3B, 0x5B, 0xB0),
                                                                                    new ArgbColor(0xFF, 0x39, 0x5D, 0xAE),
                                                                                    new ArgbColor(0xFF, 0x37, 0x5F, 0xAC),
                                                                                    new ArgbColor(0xFF, 0x36, 0x60, 0xAA),
                                                                                    new ArgbColor(0xFF, 0x34, 0x62, 0xA8),
                                                                                    new ArgbColor(0xFF, 0x32, 0x64, 0xA6),
                                                                                    new ArgbColor(0xFF, 0x30, 0x66, 0xA4),
                                                                                    new ArgbColor(0xFF, 0x2F, 0x67, 0xA3),
                                                                                    new ArgbColor(0xFF, 0x2C, 0x68, 0x9E),
                                                                                    new ArgbColor(0xFF, 0x28, 0x6A, 0x9B),
                                                                                    new ArgbColor(0xFF, 0x25, 0x6B, 0x98),
                                                                                    new ArgbColor(0xFF, 0x22, 0x6C, 0x94),
                                                                                    new ArgbColor(0xFF, 0x1F, 0x6D, 0x90),
                                                                                    new ArgbColor(0xFF, 0x1C, 0x6F, 0x8D),
                                                                                    new ArgbColor(0xFF, 0x19, 0x70, 0x89),
                                                                                    new ArgbColor(0xFF, 0x17, 0x71, 0x86),
                                                                                    new ArgbColor(0xFF, 0x14, 0x72, 0x82),
                                                                                    new ArgbColor(0xFF, 0x11, 0x74, 0x7F),
                                                                                    new ArgbColor(0xFF, 0x0E, 0x75, 0x7B),
                                                                                    new ArgbColor(0xFF, 0x0B, 0x76, 0x78),
                                                                                    new ArgbColor(0xFF, 0x08, 0x77, 0x74),
                                                                                    new ArgbColor(0xFF, 0x05, 0x79, 0x71),
                                                                                    new ArgbColor(0xFF, 0x02, 0x7A, 0x6D),
                                                                                    new ArgbColor(0xFF, 0x00, 0x7B, 0x6B),
                                                                                    new ArgbColor(0xFF, 0x00, 0x7C, 0x66),
                                                                                    new ArgbColor(0xFF, 0x00, 0x7C, 0x63),
                                                                                    new ArgbColor(0xFF, 0x00, 0x7D, 0x60),
                                                                                    new ArgbColor(0xFF, 0x00, 0x7D, 0x5C),
                                                                                    new ArgbColor(0xFF, 0x00, 0x7E, 0x59),
                                                                                    new ArgbColor(0xFF, 0x00, 0x7F, 0x55),
                                                                                    new ArgbColor(0xFF, 0x00, 0x7F, 0x52),
                                                                                    new ArgbColor(0xFF, 0x00, 0x80, 0x4F),
                                                                                    new ArgbColor(0xFF, 0x00, 0x80, 0x4B),
                                                                                    new ArgbColor(0xFF, 0x00, 0x81, 0x48),
                                                                                    new ArgbColor(0xFF, 0x00, 0x82, 0x45),
                                                                                    new ArgbColor(0xFF, 0x00, 0x82, 0x41),
                                                                                    new ArgbColor(0xFF, 0x00, 0x83, 0x3E),
                                                                                    new ArgbColor(0xFF, 0x00, 0x83, 0x3A),
                                                                                    new ArgbColor(0xFF, 0x00, 0x84, 0x37),
                                                                                    new ArgbColor(0xFF, 0x00, 0x85, 0x33),
                                                                                    new ArgbColor(0xFF, 0x00, 0x85, 0x30),
                                                                                    new ArgbColor(0xFF, 0x00, 0x86, 0x2D),
                                                                                    new ArgbColor(0xFF, 0x00, 0x86, 0x29),
                                                                                    new ArgbColor(0xFF, 0x00, 0x87, 0x27),
                                                                                    new ArgbColor(0xFF, 0x03, 0x87, 0x24),
                                                                                    new ArgbColor(0xFF, 0x05, 0x87, 0x21),
                                                                                    new ArgbColor(0xFF, 0x07, 0x88, 0x1F),
                                                                                    new ArgbColor(0xFF, 0x09, 0x88, 0x1D),
                                                                                    new ArgbColor(0xFF, 0x0C, 0x88, 0x1A),
                                                                                    new ArgbColor(0xFF, 0x0E, 0x88, 0x18),
                                                                                    new ArgbColor(0xFF, 0x10, 0x89, 0x15),
                                                                                    new ArgbColor(0xFF, 0x12, 0x89, 0x13),
                                                                                    new ArgbColor(0xFF, 0x14, 0x89, 0x10),
                                                                                    new ArgbColor(0xFF, 0x16, 0x89, 0x0E),
                                                                                    new ArgbColor(0xFF, 0x19, 0x8A, 0x0B),
                                                                                    new ArgbColor(0xFF, 0x1B, 0x8A, 0x09),
                                                                                    new ArgbColor(0xFF, 0x1D, 0x8A, 0x07),
                                                                                    new ArgbColor(0xFF, 0x1F, 0x8A, 0x04),
                                                                                    new ArgbColor(0xFF, 0x21, 0x8B, 0x02),
                                                                                    new ArgbColor(0xFF, 0x23, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x27, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x2B, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x2E, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x31, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x35, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x38, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x3B, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x3E, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x42, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x45, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x48, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x4C, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x4F, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x52, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x55, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x59, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x5C, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x5F, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x63, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x66, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x69, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x6C, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x70, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x73, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x76, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x7A, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x7D, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x7F, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x82, 0x8B, 0x00),
                                                                                    new ArgbColor(0xFF, 0x85, 0x8A, 0x00),
                                                                                    new ArgbColor(0xFF, 0x87, 0x8A, 0x00),
                                                                                    new ArgbColor(0xFF, 0x89, 0x89, 0x00),
                                                                                    new ArgbColor(0xFF, 0x8C, 0x89, 0x00),
                                                                                    new ArgbColor(0xFF, 0x8E, 0x89, 0x00),
                                                                                    new ArgbColor(0xFF, 0x91, 0x88, 0x00),
                                                                                    new ArgbColor(0xFF, 0x93, 0x88, 0x00),
                                                                                    new ArgbColor(0xFF, 0x95, 0x87, 0x00),
                                                                                    new ArgbColor(0xFF, 0x98, 0x87, 0x00),
                                                                                    new ArgbColor(0xFF, 0x9A, 0x87, 0x00),
                                                                                    new ArgbColor(0xFF, 0x9D, 0x86, 0x00),
                                                                                    new ArgbColor(0xFF, 0x9F, 0x86, 0x00),
                                                                                    new ArgbColor(0xFF, 0xA1, 0x85, 0x00),
                                                                                    new ArgbColor(0xFF, 0xA4, 0x85, 0x00),
                                                                                    new ArgbColor(0xFF, 0xA6, 0x85, 0x00),
                                                                                    new ArgbColor(0xFF, 0xA9, 0x84, 0x00),
                                                                                    new ArgbColor(0xFF, 0xAB, 0x84, 0x00),
                                                                                    new ArgbColor(0xFF, 0xAD, 0x83, 0x00),
                                                                                    new ArgbColor(0xFF, 0xAF, 0x83, 0x00),
                                                                                    new ArgbColor(0xFF, 0xB1, 0x82, 0x00),
                                                                                    new ArgbColor(0xFF, 0xB3, 0x80, 0x00),
                                                                                    new ArgbColor(0xFF, 0xB5, 0x7F, 0x00),
                                                                                    new ArgbColor(0xFF, 0xB7, 0x7E, 0x00),
                                                                                    new ArgbColor(0xFF, 0xB8, 0x7D, 0x00),
                                                                                    new ArgbColor(0xFF, 0xBA, 0x7C, 0x00),
                                                                                    new ArgbColor(0xFF, 0xBC, 0x7A, 0x00),
                                                                                    new ArgbColor(0xFF, 0xBE, 0x79, 0x00),
                                                                                    new ArgbColor(0xFF, 0xC0, 0x78, 0x00),
                                                                                    new ArgbColor(0xFF, 0xC1, 0x77, 0x00),
                                                                                    new ArgbColor(0xFF, 0xC3, 0x76, 0x00),
                                                                                    new ArgbColor(0xFF, 0xC5, 0x74, 0x00),
                                                                                    new ArgbColor(0xFF, 0xC7, 0x73, 0x00),
                                                                                    new ArgbColor(0xFF, 0xC9, 0x72, 0x00),
                                                                                    new ArgbColor(0xFF, 0xCA, 0x71, 0x00),
                                                                                    new ArgbColor(0xFF, 0xCC, 0x70, 0x00),
                                                                                    new ArgbColor(0xFF, 0xCE, 0x6E, 0x00),
                                                                                    new ArgbColor(0xFF, 0xD0, 0x6D, 0x00),
                                                                                    new ArgbColor(0xFF, 0xD2, 0x6C, 0x00),
                                                                                    new ArgbColor(0xFF, 0xD3, 0x6B, 0x00),
                                                                                    new ArgbColor(0xFF, 0xD4, 0x69, 0x00),
                                                                                    new ArgbColor(0xFF, 0xD5, 0x67, 0x00),
                                                                                    new ArgbColor(0xFF, 0xD6, 0x65, 0x00),
                                                                                    new ArgbColor(0xFF, 0xD8, 0x64, 0x00),
                                                                                    new ArgbColor(0xFF, 0xD9, 0x62, 0x00),
                                                                                    new ArgbColor(0xFF, 0xDA, 0x60, 0x00),
                                                                                    new ArgbColor(0xFF, 0xDB, 0x5E, 0x00),
                                                                                    new ArgbColor(0xFF, 0xDC, 0x5D, 0x00),
                                                                                    new ArgbColor(0xFF, 0xDD, 0x5B, 0x00),
                                                                                    new ArgbColor(0xFF, 0xDE, 0x59, 0x00),
                                                                                    new ArgbColor(0xFF, 0xDF, 0x57, 0x00),
                                                                                    new ArgbColor(0xFF, 0xE1, 0x56, 0x00),
                                                                                    new ArgbColor(0xFF, 0xE2, 0x54, 0x00),
                                                                                    new ArgbColor(0xFF, 0xE3, 0x52, 0x00),
                                                                                    new ArgbColor(0xFF, 0xE4, 0x50, 0x00),
                                                                                    new ArgbColor(0xFF, 0xE5, 0x4F, 0x00),
                                                                                    new ArgbColor(0xFF, 0xE6, 0x4D, 0x00),
                                                                                    new ArgbColor(0xFF, 0xE7, 0x4B, 0x00),
                                                                                    new ArgbColor(0xFF, 0xE8, 0x49, 0x00),
                                                                                    new ArgbColor(0xFF, 0xEA, 0x48, 0x00),
                                                                                    new ArgbColor(0xFF, 0xEB, 0x46, 0x00),
                                                                                    new ArgbColor(0xFF, 0xEC, 0x44, 0x00),
                                                                                    new ArgbColor(0xFF, 0xED, 0x42, 0x00),
                                                                                    new ArgbColor(0xFF, 0xEE, 0x41, 0x00),
                                                                                    new ArgbColor(0xFF, 0xEF, 0x3F, 0x00),
                                                                                    new ArgbColor(0xFF, 0xF0, 0x3D, 0x00),
                                                                                    new ArgbColor(0xFF, 0xF1, 0x3B, 0x00),
                                                                                    new ArgbColor(0xFF, 0xF3, 0x3A, 0x00),
                                                                                    new ArgbColor(0xFF, 0xF4, 0x38, 0x00),
                                                                                    new ArgbColor(0xFF, 0xF5, 0x36, 0x00),
                                                                                    new ArgbColor(0xFF, 0xF6, 0x34, 0x00),
                                                                                    new ArgbColor(0xFF, 0xF7, 0x33, 0x00),
                                                                                    new ArgbColor(0xFF, 0xF7, 0x30, 0x05),
                                                                                    new ArgbColor(0xFF, 0xF8, 0x2D, 0x08),
                                                                                    new ArgbColor(0xFF, 0xF8, 0x2B, 0x0C),
                                                                                    new ArgbColor(0xFF, 0xF9, 0x28, 0x0F),
                                                                                    new ArgbColor(0xFF, 0xF9, 0x25, 0x13),
                                                                                    new ArgbColor(0xFF, 0xF9, 0x23, 0x17),
                                                                                    new ArgbColor(0xFF, 0xFA, 0x20, 0x1A),
                                                                                    new ArgbColor(0xFF, 0xFA, 0x1E, 0x1E),
                                                                                    new ArgbColor(0xFF, 0xFB, 0x1B, 0x21),
                                                                                    new ArgbColor(0xFF, 0xFB, 0x19, 0x25),
                                                                                    new ArgbColor(0xFF, 0xFB, 0x16, 0x28),
                                                                                    new ArgbColor(0xFF, 0xFC, 0x14, 0x2C),
                                                                                    new ArgbColor(0xFF, 0xFC, 0x11, 0x2F),
                                                                                    new ArgbColor(0xFF, 0xFD, 0x0F, 0x33),
                                                                                    new ArgbColor(0xFF, 0xFD, 0x0C, 0x37),
                                                                                    new ArgbColor(0xFF, 0xFD, 0x09, 0x3A),
                                                                                    new ArgbColor(0xFF, 0xFE, 0x07, 0x3E),
                                                                                    new ArgbColor(0xFF, 0xFE, 0x04, 0x41),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x02, 0x45),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x47),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x4C),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x50),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x54),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x58),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x5C),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x5F),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x63),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x67),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x6B),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x6F),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x73),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x76),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x7A),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x7E),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x82),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x86),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x89),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x8D),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x91),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x95),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x99),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x9D),
                                                                                    new ArgbColor(0xFF, 0xFF, 0x00, 0x9F),
                                                                                    new ArgbColor(0xFF, 0xFF, 0xFF, 0xFF),
                                                                                };

        /// <summary>
        /// The pseudo colors map used by CDR DICOM Demo application.
        /// </summary>
        private static readonly List<ArgbColor> _cdrDicomPseudoColorsMap = new List<ArgbColor>
                                                                               {
                                                                                   new ArgbColor(0xFF, 0xAA, 0x50, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x4E, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x4C, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x4A, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x48, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x46, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x44, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x42, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x40, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x3E, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x3C, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x3A, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x38, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x36, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x34, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x32, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x30, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x2E, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x2C, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x2A, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x28, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x26, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x24, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x22, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x20, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x1E, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x1C, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x1A, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x18, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x16, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x14, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x12, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x10, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x0E, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x0C, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x0A, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x08, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x06, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x04, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x02, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xA5, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0xA1, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x9D, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x99, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x95, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x91, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x8D, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x89, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x85, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x81, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x7D, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x79, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x75, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x71, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x6D, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x69, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x65, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x61, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x5D, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x59, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x55, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x50, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x4C, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x48, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x44, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x40, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x3C, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x38, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x34, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x30, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x2C, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x28, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x24, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x20, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x1C, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x18, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x14, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x10, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x0C, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x08, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x04, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x00, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x00, 0x00, 0xAA),
                                                                                   new ArgbColor(0xFF, 0x00, 0x05, 0xA5),
                                                                                   new ArgbColor(0xFF, 0x00, 0x09, 0xA1),
                                                                                   new ArgbColor(0xFF, 0x00, 0x0D, 0x9D),
                                                                                   new ArgbColor(0xFF, 0x00, 0x11, 0x99),
                                                                                   new ArgbColor(0xFF, 0x00, 0x15, 0x95),
                                                                                   new ArgbColor(0xFF, 0x00, 0x19, 0x91),
                                                                                   new ArgbColor(0xFF, 0x00, 0x1D, 0x8D),
                                                                                   new ArgbColor(0xFF, 0x00, 0x21, 0x89),
                                                                                   new ArgbColor(0xFF, 0x00, 0x25, 0x85),
                                                                                   new ArgbColor(0xFF, 0x00, 0x29, 0x81),
                                                                                   new ArgbColor(0xFF, 0x00, 0x2D, 0x7D),
                                                                                   new ArgbColor(0xFF, 0x00, 0x31, 0x79),
                                                                                   new ArgbColor(0xFF, 0x00, 0x35, 0x75),
                                                                                   new ArgbColor(0xFF, 0x00, 0x39, 0x71),
                                                                                   new ArgbColor(0xFF, 0x00, 0x3D, 0x6D),
                                                                                   new ArgbColor(0xFF, 0x00, 0x41, 0x69),
                                                                                   new ArgbColor(0xFF, 0x00, 0x45, 0x65),
                                                                                   new ArgbColor(0xFF, 0x00, 0x49, 0x61),
                                                                                   new ArgbColor(0xFF, 0x00, 0x4D, 0x5D),
                                                                                   new ArgbColor(0xFF, 0x00, 0x51, 0x59),
                                                                                   new ArgbColor(0xFF, 0x00, 0x55, 0x55),
                                                                                   new ArgbColor(0xFF, 0x00, 0x5A, 0x50),
                                                                                   new ArgbColor(0xFF, 0x00, 0x5E, 0x4C),
                                                                                   new ArgbColor(0xFF, 0x00, 0x62, 0x48),
                                                                                   new ArgbColor(0xFF, 0x00, 0x66, 0x44),
                                                                                   new ArgbColor(0xFF, 0x00, 0x6A, 0x40),
                                                                                   new ArgbColor(0xFF, 0x00, 0x6E, 0x3C),
                                                                                   new ArgbColor(0xFF, 0x00, 0x72, 0x38),
                                                                                   new ArgbColor(0xFF, 0x00, 0x76, 0x34),
                                                                                   new ArgbColor(0xFF, 0x00, 0x7A, 0x30),
                                                                                   new ArgbColor(0xFF, 0x00, 0x7E, 0x2C),
                                                                                   new ArgbColor(0xFF, 0x00, 0x82, 0x28),
                                                                                   new ArgbColor(0xFF, 0x00, 0x86, 0x24),
                                                                                   new ArgbColor(0xFF, 0x00, 0x8A, 0x20),
                                                                                   new ArgbColor(0xFF, 0x00, 0x8E, 0x1C),
                                                                                   new ArgbColor(0xFF, 0x00, 0x92, 0x18),
                                                                                   new ArgbColor(0xFF, 0x00, 0x96, 0x14),
                                                                                   new ArgbColor(0xFF, 0x00, 0x9A, 0x10),
                                                                                   new ArgbColor(0xFF, 0x00, 0x9E, 0x0C),
                                                                                   new ArgbColor(0xFF, 0x00, 0xA2, 0x08),
                                                                                   new ArgbColor(0xFF, 0x00, 0xA6, 0x04),
                                                                                   new ArgbColor(0xFF, 0x00, 0xAA, 0x00),
                                                                                   new ArgbColor(0xFF, 0x00, 0xAA, 0x00),
                                                                                   new ArgbColor(0xFF, 0x07, 0xAD, 0x03),
                                                                                   new ArgbColor(0xFF, 0x0D, 0xAF, 0x05),
                                                                                   new ArgbColor(0xFF, 0x13, 0xB1, 0x07),
                                                                                   new ArgbColor(0xFF, 0x19, 0xB3, 0x09),
                                                                                   new ArgbColor(0xFF, 0x1F, 0xB5, 0x0B),
                                                                                   new ArgbColor(0xFF, 0x25, 0xB7, 0x0D),
                                                                                   new ArgbColor(0xFF, 0x2B, 0xB9, 0x0F),
                                                                                   new ArgbColor(0xFF, 0x31, 0xBB, 0x11),
                                                                                   new ArgbColor(0xFF, 0x37, 0xBD, 0x13),
                                                                                   new ArgbColor(0xFF, 0x3D, 0xBF, 0x15),
                                                                                   new ArgbColor(0xFF, 0x43, 0xC1, 0x17),
                                                                                   new ArgbColor(0xFF, 0x49, 0xC3, 0x19),
                                                                                   new ArgbColor(0xFF, 0x4F, 0xC5, 0x1B),
                                                                                   new ArgbColor(0xFF, 0x55, 0xC7, 0x1D),
                                                                                   new ArgbColor(0xFF, 0x5C, 0xC9, 0x1F),
                                                                                   new ArgbColor(0xFF, 0x62, 0xCB, 0x21),
                                                                                   new ArgbColor(0xFF, 0x68, 0xCD, 0x23),
                                                                                   new ArgbColor(0xFF, 0x6E, 0xCF, 0x25),
                                                                                   new ArgbColor(0xFF, 0x74, 0xD1, 0x27),
                                                                                   new ArgbColor(0xFF, 0x7A, 0xD3, 0x29),
                                                                                   new ArgbColor(0xFF, 0x80, 0xD5, 0x2B),
                                                                                   new ArgbColor(0xFF, 0x86, 0xD7, 0x2D),
                                                                                   new ArgbColor(0xFF, 0x8C, 0xD9, 0x2F),
                                                                                   new ArgbColor(0xFF, 0x92, 0xDB, 0x31),
                                                                                   new ArgbColor(0xFF, 0x98, 0xDD, 0x33),
                                                                                   new ArgbColor(0xFF, 0x9E, 0xDF, 0x35),
                                                                                   new ArgbColor(0xFF, 0xA4, 0xE1, 0x37),
                                                                                   new ArgbColor(0xFF, 0xAA, 0xE3, 0x39),
                                                                                   new ArgbColor(0xFF, 0xB1, 0xE5, 0x3B),
                                                                                   new ArgbColor(0xFF, 0xB7, 0xE7, 0x3D),
                                                                                   new ArgbColor(0xFF, 0xBD, 0xE9, 0x3F),
                                                                                   new ArgbColor(0xFF, 0xC3, 0xEB, 0x41),
                                                                                   new ArgbColor(0xFF, 0xC9, 0xED, 0x43),
                                                                                   new ArgbColor(0xFF, 0xCF, 0xEF, 0x45),
                                                                                   new ArgbColor(0xFF, 0xD5, 0xF1, 0x47),
                                                                                   new ArgbColor(0xFF, 0xDB, 0xF3, 0x49),
                                                                                   new ArgbColor(0xFF, 0xE1, 0xF5, 0x4B),
                                                                                   new ArgbColor(0xFF, 0xE7, 0xF7, 0x4D),
                                                                                   new ArgbColor(0xFF, 0xED, 0xF9, 0x4F),
                                                                                   new ArgbColor(0xFF, 0xF3, 0xFB, 0x51),
                                                                                   new ArgbColor(0xFF, 0xF9, 0xFD, 0x53),
                                                                                   new ArgbColor(0xFF, 0xFF, 0xFF, 0x55),
                                                                                   new ArgbColor(0xFF, 0xFF, 0xFF, 0x55),
                                                                                   new ArgbColor(0xFF, 0xFC, 0xFA, 0x52),
                                                                                   new ArgbColor(0xFF, 0xFA, 0xF6, 0x50),
                                                                                   new ArgbColor(0xFF, 0xF8, 0xF2, 0x4E),
                                                                                   new ArgbColor(0xFF, 0xF6, 0xEE, 0x4C),
                                                                                   new ArgbColor(0xFF, 0xF4, 0xEA, 0x4A),
                                                                                   new ArgbColor(0xFF, 0xF2, 0xE6, 0x48),
                                                                                   new ArgbColor(0xFF, 0xF0, 0xE2, 0x46),
                                                                                   new ArgbColor(0xFF, 0xEE, 0xDE, 0x44),
                                                                                   new ArgbColor(0xFF, 0xEC, 0xDA, 0x42),
                                                                                   new ArgbColor(0xFF, 0xEA, 0xD6, 0x40),
                                                                                   new ArgbColor(0xFF, 0xE8, 0xD2, 0x3E),
                                                                                   new ArgbColor(0xFF, 0xE6, 0xCE, 0x3C),
                                                                                   new ArgbColor(0xFF, 0xE4, 0xCA, 0x3A),
                                                                                   new ArgbColor(0xFF, 0xE2, 0xC6, 0x38),
                                                                                   new ArgbColor(0xFF, 0xE0, 0xC2, 0x36),
                                                                                   new ArgbColor(0xFF, 0xDE, 0xBE, 0x34),
                                                                                   new ArgbColor(0xFF, 0xDC, 0xBA, 0x32),
                                                                                   new ArgbColor(0xFF, 0xDA, 0xB6, 0x30),
                                                                                   new ArgbColor(0xFF, 0xD8, 0xB2, 0x2E),
                                                                                   new ArgbColor(0xFF, 0xD6, 0xAE, 0x2C),
                                                                                   new ArgbColor(0xFF, 0xD4, 0xAA, 0x2A),
                                                                                   new ArgbColor(0xFF, 0xD2, 0xA5, 0x28),
                                                                                   new ArgbColor(0xFF, 0xD0, 0xA1, 0x26),
                                                                                   new ArgbColor(0xFF, 0xCE, 0x9D, 0x24),
                                                                                   new ArgbColor(0xFF, 0xCC, 0x99, 0x22),
                                                                                   new ArgbColor(0xFF, 0xCA, 0x95, 0x20),
                                                                                   new ArgbColor(0xFF, 0xC8, 0x91, 0x1E),
                                                                                   new ArgbColor(0xFF, 0xC6, 0x8D, 0x1C),
                                                                                   new ArgbColor(0xFF, 0xC4, 0x89, 0x1A),
                                                                                   new ArgbColor(0xFF, 0xC2, 0x85, 0x18),
                                                                                   new ArgbColor(0xFF, 0xC0, 0x81, 0x16),
                                                                                   new ArgbColor(0xFF, 0xBE, 0x7D, 0x14),
                                                                                   new ArgbColor(0xFF, 0xBC, 0x79, 0x12),
                                                                                   new ArgbColor(0xFF, 0xBA, 0x75, 0x10),
                                                                                   new ArgbColor(0xFF, 0xB8, 0x71, 0x0E),
                                                                                   new ArgbColor(0xFF, 0xB6, 0x6D, 0x0C),
                                                                                   new ArgbColor(0xFF, 0xB4, 0x69, 0x0A),
                                                                                   new ArgbColor(0xFF, 0xB2, 0x65, 0x08),
                                                                                   new ArgbColor(0xFF, 0xB0, 0x61, 0x06),
                                                                                   new ArgbColor(0xFF, 0xAE, 0x5D, 0x04),
                                                                                   new ArgbColor(0xFF, 0xAC, 0x59, 0x02),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x55, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x55, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x52, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x50, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x4E, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x4C, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x4A, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x48, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x46, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x44, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x42, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x40, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x3E, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x3C, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x3A, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x38, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x36, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x34, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x32, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x30, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x2E, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x2C, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x2A, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x28, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x26, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x24, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x22, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x20, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x1E, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x1C, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x1A, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x18, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x16, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x14, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x12, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x10, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x0E, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x0C, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x0A, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x08, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x06, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x04, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x02, 0x00),
                                                                                   new ArgbColor(0xFF, 0xAA, 0x00, 0x00),
                                                                               };

        #endregion

        #region Properties

        /// <summary>
        /// Gets the default pseudo colors used for the image data.
        /// </summary>
        /// <value>
        /// The default pseudo colors map.
        /// </value>
        public static IReadOnlyList<ArgbColor> DefaultPseudoColors
        {
            // Returns the same static list instance that the CdrDicomPseudoColorsMap property
            // returns, so the two properties are reference-equal and a change to that list would
            // show through both.
            get
            {
                // All four colorizers index this list with a byte gray level, so whatever it
                // returns must hold an entry for every index from 0 to 255; a shorter list would
                // make bright pixels throw at lookup time rather than at a format check.
                return _cdrDicomPseudoColorsMap;
            }
        }

        /// <summary>
        /// Gets the custom pseudo colors used by Sidexis XG for the image data.
        /// </summary>
        /// <value>
        /// The custom pseudo colors map.
        /// </value>
        public static IReadOnlyList<ArgbColor> SidexisXgPseudoColors
        {
            // Returns the second static table, which no method in this class reads on its own; it
            // only reaches image data when a caller passes it in, for example to
            // GetPseudoColorsBitmap or GetPseudoColorsString.
            get
            {
                // The list is handed out as IReadOnlyList, so callers see only the read-only
                // members and the static initializer is the only place that fills it.
                return _sidexisXgPseudoColorsMap;
            }
        }

        /// <summary>
        /// Gets the custom pseudo colors used by CDR DICOM Demo application for the image data.
        /// </summary>
        /// <value>
        /// The custom pseudo colors map.
        /// </value>
        public static IReadOnlyList<ArgbColor> CdrDicomPseudoColorsMap
        {
            // Exposes the same list instance as DefaultPseudoColors, so changing which table
            // DefaultPseudoColors returns would change the colorizers' output while this property
            // would keep returning the old table.
            get
            {
                // Because this getter and DefaultPseudoColors return one object, comparing the two
                // with reference equality is always true.
                return _cdrDicomPseudoColorsMap;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Applies the pseudo colors mapping, producing <see cref="PixelFormats.Bgra32"/> pixel data.
        /// </summary>
        /// <param name="source">The byte array with pixel data.</param>
        /// <param name="width">The image pixel width.</param>
        /// <param name="height">The image pixel height.</param>
        /// <param name="stride">
        /// The image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte boundary. If the
        /// stride is non-negative, the bitmap is top-down. If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="format">The image format.</param>
        /// <param name="maxChannelValue">The maximum gray scale value for <see cref="PixelFormats.Gray16"/> images.</param>
        /// <returns>
        /// The pixel data with pseudo colors mapping applied.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown if the format of the source images is not supported.
        /// </exception>
        public static byte[] ApplyPseudoColors(byte[] source, int width, int height, int stride, PixelFormat format, ushort maxChannelValue)
        {
            // Left unassigned here because the out parameter of TryApplyPseudoColors assigns it on
            // every path, null on failure and the new buffer on success.
            byte[] destination;

            // Routes every check through the Try form so both entry points accept exactly the same
            // inputs; a false here can come from a null or empty source just as well as from an
            // unsupported pixel format.
            if (!TryApplyPseudoColors(source, width, height, stride, format, maxChannelValue, out destination))
            {
                // The exception always names the format parameter and prints the format, even when
                // the false result came from a null or empty source buffer rather than from the
                // format itself.
                throw new ArgumentException(string.Format("Pixel format not supported: {0}", format), "format");
            }

            // On success the result is a new Bgra32 buffer of destinationStride times height
            // bytes, four bytes per pixel with no row padding.
            return destination;
        }

        /// <summary>
        /// Applies the pseudo colors mapping, producing <see cref="PixelFormats.Bgra32"/> pixel data.
        /// </summary>
        /// <param name="source">The byte array with pixel data.</param>
        /// <param name="width">The image pixel width.</param>
        /// <param name="height">The image pixel height.</param>
        /// <param name="stride">
        /// The image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte boundary. If the
        /// stride is non-negative, the bitmap is top-down. If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="format">The image format.</param>
        /// <param name="maxChannelValue">The maximum gray scale value for <see cref="PixelFormats.Gray16"/> images.</param>
        /// <param name="destination">The destination resulting pixel data with pseudo colors mapping applied.</param>
        /// <returns>
        /// A value indicating if the source data was successfully converted.
        /// </returns>
        public static bool TryApplyPseudoColors(byte[] source, int width, int height, int stride, PixelFormat format, ushort maxChannelValue, out byte[] destination)
        {
            // The out parameter must be assigned before any return, so it starts as null; every
            // false return below leaves it null, which is how callers of the Try form see the
            // failure in the buffer as well as in the result.
            destination = null;

            // The null test comes first because the LINQ Any call throws ArgumentNullException on
            // a null sequence; a zero-length array fails Any and returns false. Width, height and
            // stride are not checked here, so a buffer too short for them fails later inside a
            // colorizer with an index exception rather than with false.
            if (source == null || !source.Any())
            {
                // Rejects input with nothing to convert while leaving destination null.
                return false;
            }

            // Exactly five formats pass this filter: Gray8, Gray16, Bgr24, Bgr32 and Bgra32; any
            // other format, such as Rgb24 or Indexed8, returns false here, which ApplyPseudoColors
            // turns into an ArgumentException.
            if (PixelFormats.Gray8 != format && PixelFormats.Gray16 != format && PixelFormats.Bgr24 != format && PixelFormats.Bgr32 != format && PixelFormats.Bgra32 != format)
            {
                // An unsupported format leaves destination null, matching the empty-source path
                // above.
                return false;
            }

            // The sign of the stride only marks a bottom-up layout; after taking the absolute
            // value, rows are read in array order and written to the output in that same order, so
            // a bottom-up source gives output rows in bottom-up order too. For example a stride of
            // -12 is used as 12.
            stride = Math.Abs(stride);
            // Gives the column step within a source row: 1 for Gray8, 2 for Gray16, 3 for Bgr24
            // and 4 for Bgr32 or Bgra32, since all five formats have a whole number of bytes per
            // pixel.
            var sourceBytesPerPixel = format.BitsPerPixel / 8;
            // Rounds the output row up to a 32-bit boundary and converts bits to bytes; with 32
            // bits per Bgra32 pixel the rounding never adds padding, so the stride is always width
            // times 4. For width 3: 3 * 32 = 96, 96 + 31 = 127, 127 & ~31 = 96, 96 >> 3 = 12
            // bytes. It depends only on width, not on the source stride.
            var destinationStride = (((width * PixelFormats.Bgra32.BitsPerPixel) + 31) & ~31) >> 3;
            // Always 4 for Bgra32, the step between output pixels in a row.
            var destinationBytesPerPixel = PixelFormats.Bgra32.BitsPerPixel / 8;

            // Gray8 needs no conversion: each source byte is already a table index.
            if (PixelFormats.Gray8 == format)
            {
                // The colorizer returns a new buffer; the source array is only read.
                destination = PseudoColorizeGray8(source, width, height, stride, sourceBytesPerPixel, destinationStride, destinationBytesPerPixel);
                // Reaching any colorizer call means success, so true is returned right after it.
                return true;
            }

            // Gray16 is the only branch that uses maxChannelValue, which rescales 16-bit samples
            // into the 0 to 255 index range.
            if (PixelFormats.Gray16 == format)
            {
                // Passes maxChannelValue through unchanged; a value of 0 or one smaller than the
                // real samples is not caught here.
                destination = PseudoColorizeGray16(source, width, height, stride, sourceBytesPerPixel, destinationStride, destinationBytesPerPixel, maxChannelValue);
                // Reports success once the 16-bit buffer has been mapped.
                return true;
            }

            // Three-byte color pixels are turned into a gray index by luma weighting before the
            // table lookup.
            if (PixelFormats.Bgr24 == format)
            {
                // The Bgr24 source step is 3 bytes while the output step stays 4.
                destination = PseudoColorizeBgr24(source, width, height, stride, sourceBytesPerPixel, destinationStride, destinationBytesPerPixel);
                // Reports success for the Bgr24 path.
                return true;
            }

            // Only Bgr32 and Bgra32 can reach this line because of the format filter above; the
            // format itself is passed instead of the destination pixel size so the callee can tell
            // whether the fourth source byte is alpha.
            destination = PseudoColorizeBgr32OrBgra32(source, width, height, stride, sourceBytesPerPixel, destinationStride, format);
            // Both four-byte formats share this single success return.
            return true;
        }

        /// <summary>
        /// Gets the pseudo colors <see cref="BitmapSource"/> with a given name (using cache).
        /// </summary>
        /// <param name="mapName">The name of the pseudo colors map.</param>
        /// <param name="pseudoColorsMap">The pseudo colors map used for image colorization.</param>
        /// <returns>
        /// The created <see cref="BitmapSource"/>
        /// </returns>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="pseudoColorsMap"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">Thrown if <paramref name="pseudoColorsMap"/> does not have 256 entries.</exception>
        public static BitmapSource GetPseudoColorsBitmap(string mapName, IReadOnlyList<ArgbColor> pseudoColorsMap)
        {
            // Validation runs before the lock and before the cache lookup, so even a name that is
            // already cached still needs a non-null map to be passed.
            if (pseudoColorsMap == null)
            {
                // The parameter name passed matches the method parameter so the exception points
                // at the right argument.
                throw new ArgumentNullException("pseudoColorsMap", "The given pseudo colors map must not be null.");
            }

            // Exactly 256 entries are required because the loop below writes one pixel per entry
            // into a bitmap that is exactly 256 pixels wide; a longer map is rejected just like a
            // shorter one.
            if (pseudoColorsMap.Count != 256)
            {
                // The message formats the required count into the text, and the parameter name
                // identifies the rejected argument.
                throw new ArgumentException(string.Format("The given pseudo colors map must have exactly {0} entries.", 256), "pseudoColorsMap");
            }

            // The lock spans the lookup, the creation and the Add, so two threads asking for the
            // same uncached name cannot both build a bitmap, and the second Add cannot throw a
            // duplicate-key error; Dictionary itself allows only one writer at a time.
            lock (_staticLock)
            {
                // A null, empty or whitespace name is replaced by the fixed key that
                // GetDefaultPseudoColorsBitmap also uses, so a custom map passed with a blank name
                // shares that cache slot with the default map.
                if (string.IsNullOrWhiteSpace(mapName))
                {
                    // After this substitution every stored key is a non-blank string, which
                    // RemovePseudoColorsBitmap relies on when it rejects blank names.
                    mapName = "DefaultPseudoColors";
                }

                // Holds either the cached bitmap or the newly created one.
                BitmapSource bitmapSource;

                // The cache is keyed by name alone and the map's contents are never compared, so a
                // second call with the same name but a different map returns the first bitmap;
                // RemovePseudoColorsBitmap or ClearPseudoColorsBitmapCache must run before a
                // changed map under the same name is rebuilt.
                if (_bitmapSourceCache.TryGetValue(mapName, out bitmapSource))
                {
                    // Returning inside the lock statement still releases the lock when the method
                    // exits.
                    return bitmapSource;
                }

                // One row of 256 pixels at 4 bytes each gives 1024 bytes, the same number later
                // passed as the stride.
                var imageData = new byte[1 * 256 * 4];

                // Visits each map index once, so bitmap pixel i shows map entry i from left to
                // right.
                for (var i = 0; i < 256; ++i)
                {
                    // Reads entry i from the validated map, so the index is always in range.
                    var pseudoColor = pseudoColorsMap[i];
                    // Byte offset of pixel i in the single row; for example i = 10 starts at byte
                    // 40 and fills bytes 40 to 43.
                    var j = i * 4;

                    // Bgra32 stores each pixel in memory as blue, green, red, alpha, so the
                    // channels are written in that order rather than in ARGB order.
                    imageData[j] = pseudoColor.B;
                    imageData[j + 1] = pseudoColor.G;
                    imageData[j + 2] = pseudoColor.R;
                    // Alpha is taken from the map entry, so any transparency in a map carries into
                    // the bitmap.
                    imageData[j + 3] = pseudoColor.A;
                }

                // Creates a 256 by 1 image at 96 DPI with no palette, since Bgra32 is not an
                // indexed format; the stride of 1024 must equal 256 * 4 exactly because the buffer
                // has no row padding.
                bitmapSource = BitmapSource.Create(256, 1, 96.0, 96.0, PixelFormats.Bgra32, null, imageData, 1024);
                // Freezing makes the bitmap immutable and usable from threads other than the one
                // that built it, which matters because the same cached instance is returned to
                // every caller on any thread.
                bitmapSource.Freeze();

                // Add is used instead of the indexer; it cannot meet an existing key here because
                // TryGetValue returned false under the same lock.
                _bitmapSourceCache.Add(mapName, bitmapSource);

                // The same frozen instance is handed to this caller and stored in the cache, so
                // later calls with this name get this very object.
                return bitmapSource;
            }
        }

        /// <summary>
        /// Gets the default pseudo colors <see cref="BitmapSource"/> (using cache).
        /// </summary>
        /// <returns>
        /// The created <see cref="BitmapSource"/>.
        /// </returns>
        public static BitmapSource GetDefaultPseudoColorsBitmap()
        {
            // Passes the same literal key that blank names are turned into, so this bitmap and one
            // made with a blank name share one cache entry.
            return GetPseudoColorsBitmap("DefaultPseudoColors", DefaultPseudoColors);
        }

        /// <summary>
        /// Removes the pseudo colors bitmap (<see cref="BitmapSource"/>) with a given name (from cache).
        /// </summary>
        /// <param name="mapName">The name of the pseudo colors map.</param>
        /// <returns>
        /// The value indicating whether the pseudo colors bitmap has been removed.
        /// </returns>
        public static bool RemovePseudoColorsBitmap(string mapName)
        {
            // Takes the same lock as GetPseudoColorsBitmap so a removal cannot interleave with a
            // lookup and Add on the shared dictionary.
            lock (_staticLock)
            {
                // The blank check short-circuits before Remove, which would throw on a null key;
                // since blank names are never stored this loses nothing. Remove returns false for
                // a name not in the cache, and the default bitmap can be removed only by its
                // literal key.
                return !string.IsNullOrWhiteSpace(mapName) && _bitmapSourceCache.Remove(mapName);
            }
        }

        /// <summary>
        /// Clears the <see cref="BitmapSource"/> cache for pseudo colors bitmaps.
        /// </summary>
        public static void ClearPseudoColorsBitmapCache()
        {
            // Clearing under the shared lock keeps it from running during another thread's lookup
            // or Add.
            lock (_staticLock)
            {
                // Drops every entry, the default one included; bitmaps already returned stay
                // usable by their holders, and the next request for any name builds a new bitmap.
                _bitmapSourceCache.Clear();
            }
        }

        /// <summary>
        /// Converts the specified RGB value to monochrome (grayscale) value.
        /// </summary>
        /// <param name="red">The red color value.</param>
        /// <param name="green">The green color value.</param>
        /// <param name="blue">The blue color value.</param>
        /// <returns>
        /// The monochrome (grayscale) value.
        /// </returns>
        public static byte ConvertRgbToGray8(byte red, byte green, byte blue)
        {
            // Weights the channels with the ITU-R BT.601 luma coefficients, which sum to 1.0, so
            // the largest result is 255 + 0.5 = 255.5 and the byte cast cannot overflow. Adding
            // 0.5 before the truncating cast rounds to the nearest integer: red 200, green 100,
            // blue 50 gives 59.8 + 58.7 + 5.7 = 124.2, plus 0.5 is 124.7, cast to 124.
            return (byte)((0.299 * red) + (0.587 * green) + (0.114 * blue) + 0.5);
        }

        /// <summary>
        /// Gets the RGB pseudo colors string corresponding to the given map.
        /// </summary>
        /// <param name="pseudoColorsMap">The base pseudo colors map (in <see cref="ArgbColor"/> format).</param>
        /// <param name="enlargeMap">if set to <c>true</c> the map is enlarged.</param>
        /// <returns>
        /// The RGB pseudo colors string corresponding to the given map.
        /// </returns>
        public static string GetPseudoColorsString(IReadOnlyList<ArgbColor> pseudoColorsMap, bool enlargeMap)
        {
            // The first entry is read before any loop, so an empty map fails at this index and a
            // null map fails with a null reference; nothing else in this method checks the
            // argument.
            var color = pseudoColorsMap[0];
            // Formats red, green and blue as two uppercase hex digits each and drops alpha; red
            // 10, green 255, blue 0 becomes #0AFF00.
            var pseudoColorsString = string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            // Always 7, one hash sign and six hex digits, since X2 always writes exactly two
            // digits for a byte.
            var colorLength = pseudoColorsString.Length;
            // With enlargeMap each color is written 256 times in a row; without it each color
            // appears once.
            var repeatCount = enlargeMap ? 256 : 1;
            // The initial capacity assumes a 256-entry map: 256 colors of 7 characters plus 255
            // separators gives (7 + 1) * 256 - 1 = 2047, and the enlarged form gives 8 * 65536 - 1
            // = 524287. Maps of other sizes still work because the builder grows; only the
            // preallocation is off.
            var pseudoColorsStringBuilder = new StringBuilder(((colorLength + 1) * 256 * repeatCount) - 1);

            // The first copy goes in without a separator so the result never starts with a
            // semicolon.
            pseudoColorsStringBuilder.Append(pseudoColorsString);
            // Every later copy of the first color carries a leading separator, so colors stay
            // separated by exactly one semicolon.
            pseudoColorsString = ";" + pseudoColorsString;

            // Starts at 1 because one copy of the first color is already in the builder; when not
            // enlarging the loop body never runs.
            for (var j = 1; j < repeatCount; ++j)
            {
                // Adds the remaining copies of the first color, 255 of them when enlarging.
                pseudoColorsStringBuilder.Append(pseudoColorsString);
            }

            // Starts at 1 because entry 0 was handled above; this loop goes to the map's actual
            // Count, not to a fixed 256.
            for (var i = 1; i < pseudoColorsMap.Count; ++i)
            {
                // Reads each remaining entry in map order, so the string lists colors in the same
                // order as the table.
                color = pseudoColorsMap[i];
                // The separator is part of the formatted text, so each copy appended below already
                // brings its own leading semicolon.
                pseudoColorsString = string.Format(";#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);

                // Starts at 0 here, unlike the first color's loop, because no copy of this entry
                // has been appended yet.
                for (var j = 0; j < repeatCount; ++j)
                {
                    // Appends one separator-and-color piece per repeat, keeping equal colors
                    // adjacent in the enlarged form.
                    pseudoColorsStringBuilder.Append(pseudoColorsString);
                }
            }

            // Yields text such as #000000;#0AFF00 with no trailing separator, one item per map
            // entry, or 256 adjacent items per entry when enlarged.
            return pseudoColorsStringBuilder.ToString();
        }

        /// <summary>
        /// Gets the default RGB pseudo colors string.
        /// </summary>
        /// <param name="enlargeMap">if set to <c>true</c> the map is enlarged (resulting in much longer string).</param>
        /// <returns>
        /// The default RGB pseudo colors string.
        /// </returns>
        public static string GetDefaultPseudoColorsString(bool enlargeMap)
        {
            // Formats the same table that the colorizers use, so the string matches the colors the
            // image conversion produces.
            return GetPseudoColorsString(DefaultPseudoColors, enlargeMap);
        }

        /// <summary>
        /// Gets the default RGB pseudo colors string.
        /// </summary>
        /// <returns>
        /// The default RGB pseudo colors string.
        /// </returns>
        public static string GetDefaultPseudoColorsString()
        {
            // Uses the non-enlarged form, giving one hex item per entry of the default table.
            return GetDefaultPseudoColorsString(false);
        }

        /// <summary>
        /// Applies the pseudo colors mapping to the <see cref="PixelFormats.Gray8"/> image format.
        /// </summary>
        /// <param name="source">The byte array with pixel data.</param>
        /// <param name="width">The image pixel width.</param>
        /// <param name="height">The image pixel height.</param>
        /// <param name="sourceStride">
        /// The image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte boundary. If the
        /// stride is non-negative, the bitmap is top-down. If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="sourceBytesPerPixel">Number of bytes in a single pixel of source image.</param>
        /// <param name="destinationStride">
        /// The destination image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte
        /// boundary. If the stride is non-negative, the bitmap is top-down. If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="destinationBytesPerPixel">Number of bytes in a single pixel of destination image.</param>
        /// <returns>
        /// The <see cref="PixelFormats.Bgra32"/> pixel data for pseudocolored image.
        /// </returns>
        private static byte[] PseudoColorizeGray8(IReadOnlyList<byte> source, int width, int height, int sourceStride, int sourceBytesPerPixel, int destinationStride, int destinationBytesPerPixel)
        {
            // A new array of destinationStride times height bytes; since the stride is width * 4,
            // every byte is written by the loops below and none is left as padding.
            var destination = new byte[destinationStride * height];

            // Walks column by column with rows inside; each output pixel depends only on its own
            // source pixel, so the visiting order does not change the result.
            for (var column = 0; column < width; ++column)
            {
                // For each column every row is visited, so each of the width times height pixels
                // is written exactly once.
                for (var row = 0; row < height; ++row)
                {
                    // Row start plus one byte per column; with a source stride of 8, row 2, column
                    // 5 reads byte 2 * 8 + 5 = 21. The source must be long enough for the last
                    // row's offset, or this index throws.
                    var sourcePixelIndex = (row * sourceStride) + (column * sourceBytesPerPixel);
                    // Row start in the output plus four bytes per column; with width 5 the output
                    // stride is 20, so row 2, column 3 starts at 40 + 12 = 52.
                    var destinationPixelIndex = (row * destinationStride) + (column * destinationBytesPerPixel);
                    // The gray byte is used as the table index directly, so gray 0 takes entry 0
                    // and gray 255 takes entry 255.
                    var pseudoColor = DefaultPseudoColors[source[sourcePixelIndex]];

                    // Writes in Bgra32 memory order, blue first and alpha last, so the buffer can
                    // be passed straight to a Bgra32 bitmap.
                    destination[destinationPixelIndex] = pseudoColor.B;
                    destination[destinationPixelIndex + 1] = pseudoColor.G;
                    destination[destinationPixelIndex + 2] = pseudoColor.R;
                    // Alpha comes from the table entry, since a gray source has no alpha of its
                    // own.
                    destination[destinationPixelIndex + 3] = pseudoColor.A;
                }
            }

            // The caller receives this buffer as the out value of TryApplyPseudoColors.
            return destination;
        }

        /// <summary>
        /// Applies the pseudo colors mapping to the <see cref="PixelFormats.Gray16"/> image format.
        /// </summary>
        /// <param name="source">The byte array with pixel data.</param>
        /// <param name="width">The image pixel width.</param>
        /// <param name="height">The image pixel height.</param>
        /// <param name="sourceStride">
        /// The image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte boundary. If the
        /// stride is non-negative, the bitmap is top-down. If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="sourceBytesPerPixel">Number of bytes in a single pixel of source image.</param>
        /// <param name="destinationStride">
        /// The destination image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte boundary. 
        /// If the stride is non-negative, the bitmap is top-down. 
        /// If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="destinationBytesPerPixel">Number of bytes in a single pixel of destination image.</param>
        /// <param name="maxChannelValue">The maximum gray scale value.</param>
        /// <returns>
        /// The <see cref="PixelFormats.Bgra32"/> pixel data for pseudocolored image.
        /// </returns>
        private static byte[] PseudoColorizeGray16(byte[] source, int width, int height, int sourceStride, int sourceBytesPerPixel, int destinationStride, int destinationBytesPerPixel, ushort maxChannelValue)
        {
            // Sized like the other colorizers' buffers, width * 4 bytes per row with no padding.
            var destination = new byte[destinationStride * height];

            // Same column-outer order as the Gray8 path; pixels are independent, so the order only
            // affects memory access.
            for (var column = 0; column < width; ++column)
            {
                // Each row in the current column is converted once.
                for (var row = 0; row < height; ++row)
                {
                    // With two bytes per sample the column step is 2, so column 5 in a row with
                    // stride 16 sits at row * 16 + 10.
                    var sourcePixelIndex = (row * sourceStride) + (column * sourceBytesPerPixel);
                    // Reads two bytes with BitConverter, which follows the machine's byte order as
                    // shown by BitConverter.IsLittleEndian; the source must hold a byte at
                    // sourcePixelIndex + 1 or this throws.
                    var pixelValue = BitConverter.ToUInt16(source, sourcePixelIndex);
                    // Scales the sample to 0 to 255 relative to maxChannelValue and truncates: for
                    // a 12-bit range with max 4095, a sample of 2048 gives 2048 / 4095 * 255 =
                    // 127.53, cast to 127, and a sample equal to the max gives 255. The result
                    // stays in byte range only while maxChannelValue is above zero and no sample
                    // exceeds it.
                    var grayscaleValue = (byte)(((double)pixelValue / maxChannelValue) * 255);
                    // The output position uses the four-byte step, independent of the two-byte
                    // source step above.
                    var destinationPixelIndex = (row * destinationStride) + (column * destinationBytesPerPixel);
                    // Looks up the scaled gray level, so the table is spread over the range from
                    // zero to maxChannelValue rather than the full 16-bit range.
                    var pseudoColor = DefaultPseudoColors[grayscaleValue];

                    // Channels go out in Bgra32 order, blue first.
                    destination[destinationPixelIndex] = pseudoColor.B;
                    destination[destinationPixelIndex + 1] = pseudoColor.G;
                    destination[destinationPixelIndex + 2] = pseudoColor.R;
                    // Alpha comes from the table, as in the Gray8 path.
                    destination[destinationPixelIndex + 3] = pseudoColor.A;
                }
            }

            // Returns the new buffer; the 16-bit source is only read.
            return destination;
        }

        /// <summary>
        /// Applies the pseudo colors mapping to the <see cref="PixelFormats.Bgr24"/> image format.
        /// </summary>
        /// <param name="source">The byte array with pixel data.</param>
        /// <param name="width">The image pixel width.</param>
        /// <param name="height">The image pixel height.</param>
        /// <param name="sourceStride">
        /// The image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte boundary. If the
        /// stride is non-negative, the bitmap is top-down. If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="sourceBytesPerPixel">Number of bytes in a single pixel of source image.</param>
        /// <param name="destinationStride">
        /// The destination image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte
        /// boundary. If the stride is non-negative, the bitmap is top-down. If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="destinationBytesPerPixel">Number of bytes in a single pixel of destination image.</param>
        /// <returns>
        /// The <see cref="PixelFormats.Bgra32"/> pixel data for pseudocolored image.
        /// </returns>
        private static byte[] PseudoColorizeBgr24(IReadOnlyList<byte> source, int width, int height, int sourceStride, int sourceBytesPerPixel, int destinationStride, int destinationBytesPerPixel)
        {
            // Output buffer sized from width and height alone; the source's three-byte pixels and
            // possible row padding do not affect it.
            var destination = new byte[destinationStride * height];

            // Column-major walk, matching the other colorizers.
            for (var column = 0; column < width; ++column)
            {
                // Every row of the current column is handled before moving to the next column.
                for (var row = 0; row < height; ++row)
                {
                    // Three bytes per pixel means column 4 starts 12 bytes into its row; any
                    // padding at the end of a source row is skipped because each row starts at row
                    // times sourceStride.
                    var sourcePixelIndex = (row * sourceStride) + (column * sourceBytesPerPixel);
                    // Output offset uses four bytes per pixel, so column 4 starts 16 bytes into
                    // its output row.
                    var destinationPixelIndex = (row * destinationStride) + (column * destinationBytesPerPixel);
                    // Bgr24 stores blue at the pixel offset, green at +1 and red at +2, so the
                    // bytes are passed in reverse to get red, green, blue order; the luma result
                    // is then the table index.
                    var pseudoColor = DefaultPseudoColors[ConvertRgbToGray8(source[sourcePixelIndex + 2], source[sourcePixelIndex + 1], source[sourcePixelIndex])];

                    // Writes the table color, not the source color, so any hue in the source is
                    // replaced by the color matching its luma.
                    destination[destinationPixelIndex] = pseudoColor.B;
                    destination[destinationPixelIndex + 1] = pseudoColor.G;
                    destination[destinationPixelIndex + 2] = pseudoColor.R;
                    // Alpha comes from the table because Bgr24 carries none.
                    destination[destinationPixelIndex + 3] = pseudoColor.A;
                }
            }

            // Returns the Bgra32 buffer built from the three-byte source.
            return destination;
        }

        /// <summary>
        /// Applies the pseudo colors mapping to the <see cref="PixelFormats.Bgr32"/> or <see cref="PixelFormats.Bgra32"/> image format.
        /// </summary>
        /// <param name="source">The byte array with pixel data.</param>
        /// <param name="width">The image pixel width.</param>
        /// <param name="height">The image pixel height.</param>
        /// <param name="sourceStride">
        /// The image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte boundary. If the
        /// stride is non-negative, the bitmap is top-down. If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="sourceBytesPerPixel">Number of bytes in a single pixel of source image.</param>
        /// <param name="destinationStride">
        /// The destination image stride, which is the width of a single row of pixels (a scan line), rounded up to a four-byte
        /// boundary. If the stride is non-negative, the bitmap is top-down. If the stride is negative, the bitmap is bottom-up.
        /// </param>
        /// <param name="format">The image format.</param>
        /// <returns>
        /// The <see cref="PixelFormats.Bgra32"/> pixel data for pseudocolored image.
        /// </returns>
        private static byte[] PseudoColorizeBgr32OrBgra32(IReadOnlyList<byte> source, int width, int height, int sourceStride, int sourceBytesPerPixel, int destinationStride, PixelFormat format)
        {
            // Same output layout as the other colorizers: four bytes per pixel with no row
            // padding.
            var destination = new byte[destinationStride * height];
            // Only Bgra32 counts as carrying alpha; for Bgr32 the fourth source byte is never
            // read.
            var hasAlpha = PixelFormats.Bgra32 == format;

            // Column-major walk as in the other colorizers.
            for (var column = 0; column < width; ++column)
            {
                // Each row of the current column is converted once.
                for (var row = 0; row < height; ++row)
                {
                    // Both four-byte formats step 4 bytes per column, so column 3 starts 12 bytes
                    // into its source row.
                    var sourcePixelIndex = (row * sourceStride) + (column * sourceBytesPerPixel);
                    // Reads red at +2, green at +1 and blue at +0 following the BGR byte order and
                    // turns them into a luma index; a pure white pixel gives 255, a black one
                    // gives 0.
                    var pseudoColor = DefaultPseudoColors[ConvertRgbToGray8(source[sourcePixelIndex + 2], source[sourcePixelIndex + 1], source[sourcePixelIndex])];

                    // Computes the four-byte output step here rather than taking it as a
                    // parameter; it equals the destinationBytesPerPixel value the other colorizers
                    // receive.
                    var destinationPixelIndex = (row * destinationStride) + (column * (PixelFormats.Bgra32.BitsPerPixel / 8));

                    // Blue, green and red come from the table entry for the pixel's luma.
                    destination[destinationPixelIndex] = pseudoColor.B;
                    destination[destinationPixelIndex + 1] = pseudoColor.G;
                    destination[destinationPixelIndex + 2] = pseudoColor.R;
                    // For Bgra32 the source pixel's own alpha is copied so transparent regions
                    // stay transparent; for Bgr32 the table entry's alpha is used instead.
                    destination[destinationPixelIndex + 3] = hasAlpha ? source[sourcePixelIndex + 3] : pseudoColor.A;
                }
            }

            // Returns the converted buffer to TryApplyPseudoColors, which hands it to the caller
            // as the out value.
            return destination;
        }

        #endregion
    }
}
