// Stands in for the native Direct3D 9 COM interface IDirect3DVolumeTexture9 (d3d9.h), which the
// decompiled C++/CLI renderer code handles only through raw pointers. No device exists here, so
// no instance is ever created; the type only lets code that stores such a pointer compile.

/// <summary>
/// Native Direct3D 9 volume texture (stand-in; see the file header).
/// </summary>
public struct IDirect3DVolumeTexture9
{
}
