using System;

namespace Evvovik.Quatato.Utilities;

public partial struct ArgbColor
{
    /// <summary>
    /// Creates a color from float components on the byte scale 0..255 (as Af, Rf, Gf, Bf give
    /// them); each is clamped to that range and its fraction dropped, as the float setters do.
    /// </summary>
    public ArgbColor(float a, float r, float g, float b)
    {
        A = ToByte(a);
        R = ToByte(r);
        G = ToByte(g);
        B = ToByte(b);
    }

    private static byte ToByte(float value)
    {
        if (float.IsNaN(value) || value <= 0f)
            return 0;
        return value >= 255f ? (byte)255 : (byte)value;
    }
}
