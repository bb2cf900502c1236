namespace Evvovik.Quatato.Utilities;

public partial struct ArgbColor
{
    /// <summary>
    /// Creates a color from its components in ARGB order, as FromUInt unpacks them.
    /// </summary>
    public ArgbColor(byte a, byte r, byte g, byte b)
    {
        A = a;
        R = r;
        G = g;
        B = b;
    }
}
