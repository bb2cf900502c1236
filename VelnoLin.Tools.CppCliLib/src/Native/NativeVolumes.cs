// Stands in for the native C++ volume classes of the imaging library behind the *Cli wrappers
// (SliceImage3D<unsigned short>, SliceImage3D<unsigned char>, SliceImage3D<unsigned int>), which
// the C++/CLI code only passes around as pointers; they are named after their *Cli wrappers. No native
// library is built here; the wrappers hand out the address of their first slice's pixels.

namespace VelnoLin.Tools.CppLib
{
    /// <summary>Native 16-bit volume (stand-in; see the file header).</summary>
    public struct SliceImage3DUShort
    {
    }

    /// <summary>Native 8-bit volume (stand-in; see the file header).</summary>
    public struct SliceImage3DUChar
    {
    }

    /// <summary>Native 32-bit volume (stand-in; see the file header).</summary>
    public struct SliceImage3DUInt
    {
    }
}
