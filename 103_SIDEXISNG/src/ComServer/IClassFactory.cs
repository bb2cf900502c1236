using System;
using System.Runtime.InteropServices;

namespace SIDEXISNG
{
    /// <summary>
    /// The COM class factory interface (IClassFactory) that an out-of-process server hands to CoRegisterClassObject.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000001-0000-0000-C000-000000000046")]
    public interface IClassFactory
    {
        [PreserveSig]
        int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);

        [PreserveSig]
        int LockServer(bool lockServer);
    }
}
