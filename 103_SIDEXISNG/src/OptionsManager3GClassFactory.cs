/*
 * Creates new OptionsManager objects as a COM class factory, each built from the same file system
 * facade, special name handler and logger passed to the constructor. CreateInstance rejects an
 * outer object and any unknown interface ID, then hands back an interface pointer to a fresh
 * instance.
 */
using System;
using System.Runtime.InteropServices;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.OptionsManager.Contracts;

namespace SIDEXISNG
{
    public class OptionsManager3GClassFactory: IClassFactory
    {
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        private static readonly Guid OptionsManagerInterfaceId = new Guid("A18DA11D-3CBC-4614-8D64-955818822CAF");
        /// <summary>
        /// Standard IDispatch and IUnknown interface IDs, accepted alongside the options manager's
        /// own ID.
        /// </summary>
        private static readonly Guid DispatchInterfaceId = new Guid("00020400-0000-0000-C000-000000000046");
        private static readonly Guid UnknownInterfaceId = new Guid("00000000-0000-0000-C000-000000000046");

        private readonly FileSystemFacade _fileSystemFacade;
        private readonly SpecialNameHandler _specialNameHandler;
        private readonly ILoggerService _loggerService;

        public OptionsManager3GClassFactory(FileSystemFacade fileSystemFacade, SpecialNameHandler specialNameHandler, ILoggerService loggerService)
        {
            _fileSystemFacade = fileSystemFacade;
            _specialNameHandler = specialNameHandler;
            _loggerService = loggerService;
        }

        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            // Cleared first so the out pointer is zero whenever an exception leaves the method.
            ppvObject = IntPtr.Zero;

            // ThrowExceptionForHR throws on a failure HRESULT, so the caller gets an exception
            // rather than a returned error code.
            if (!pUnkOuter.Equals(IntPtr.Zero))
            {
                // No support for aggregation
                Marshal.ThrowExceptionForHR(OleHelper.CLASS_E_NOAGGREGATION);
            }

            if (!riid.Equals(OptionsManagerInterfaceId) && !riid.Equals(DispatchInterfaceId) &&
                !riid.Equals(UnknownInterfaceId))
            {
                // The COM object with this interface was not found
                Marshal.ThrowExceptionForHR(E_NOINTERFACE);
                return OleHelper.S_OK;
            }

            // Each call builds a new object sharing the factory's dependencies; the pointer
            // returned is for IOptionsManager, whichever of the three IDs was requested.
            ppvObject = Marshal.GetComInterfaceForObject(new OptionsManager(_fileSystemFacade, _specialNameHandler, _loggerService),
                typeof(IOptionsManager)); // Get the IOptionsManager pointer of a new instance of the COM object

            return OleHelper.S_OK;
        }

        /// <summary>
        /// The lock flag is ignored and success is always reported.
        /// </summary>
        public int LockServer(bool lockServer)
        {
            return OleHelper.S_OK;
        }
    }
}
