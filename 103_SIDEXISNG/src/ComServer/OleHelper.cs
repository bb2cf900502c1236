using System;
using System.Runtime.InteropServices;

namespace SIDEXISNG
{
    /// <summary>
    /// The ole32 calls and HRESULTs the out-of-process COM server uses.
    /// </summary>
    internal static class OleHelper
    {
        public const int S_OK = 0;

        /// <summary>The class does not support aggregation.</summary>
        public const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);

        public const uint CLSCTX_LOCAL_SERVER = 0x4;

        public const uint REGCLS_MULTIPLEUSE = 1;

        public const uint REGCLS_SUSPENDED = 4;

        [DllImport("ole32.dll")]
        public static extern int CoRegisterClassObject(ref Guid rclsid, [MarshalAs(UnmanagedType.IUnknown)] object pUnk, uint dwClsContext, uint flags, out uint lpdwRegister);

        [DllImport("ole32.dll")]
        public static extern int CoResumeClassObjects();

        [DllImport("ole32.dll")]
        public static extern int CoRevokeClassObject(uint dwRegister);
    }
}
