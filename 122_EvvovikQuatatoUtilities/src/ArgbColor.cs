using System;
using System.Windows.Media;

namespace Evvovik.Quatato.Utilities;

/// <summary>
/// Compact color class
/// consisting of 4 byte fields for independent access to alpha, red, green and blue.
/// </summary>
public partial struct ArgbColor : IEquatable<ArgbColor>
{
    /// <summary>
    /// Fields are declared in B, G, R, A order, so memory layout differs from the ARGB order used
    /// by ToString and FromUInt.
    /// </summary>
    public byte A;
    public byte B;
    public byte G;
    public byte R;

    /// <summary>
    /// Alpha component
    /// </summary>
    public float Af
    {
        get => A;
        // The cast to byte drops the fraction; values outside 0..255 are not clamped, so callers
        // must keep them in range.
        set => A = (byte)value;
    }

    /// <summary>
    /// Blue component
    /// </summary>
    public float Bf
    {
        get => B;
        set => B = (byte)value;
    }

    /// <summary>
    /// Green component
    /// </summary>
    public float Gf
    {
        get => G;
        set => G = (byte)value;
    }

    /// <summary>
    /// Red component
    /// </summary>
    public float Rf
    {
        get => R;
        set => R = (byte)value;
    }

    public ArgbColor(Color col)
    {
        A = col.A;
        R = col.R;
        G = col.G;
        B = col.B;
    }

    public static explicit operator Color(ArgbColor col)
    {
        return Color.FromArgb(col.A, col.R, col.G, col.B);
    }

    public static ArgbColor FromUInt(uint color)
    {
        // Unpacks 0xAARRGGBB: for example 0x80FF0000 gives A=128, R=255, G=0, B=0.
        return new ArgbColor((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF),
            (byte)((color >> 8) & 0xFF), (byte)((color >> 0) & 0xFF));
    }

    public override string ToString()
    {
        // Formats as #AARRGGBB, matching the bit order FromUInt reads.
        return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    public bool Equals(ArgbColor other)
    {
        return A == other.A && R == other.R && G == other.G && B == other.B;
    }
}
