// Stands in for the COM interop assembly NetNGOptMan of the imaging server's options manager
// (ProgID "SIDEXISNG.OptionsManager", part 103): only the interface the callers cast the COM object to,
// with the one member they call. It is imported under the interface id of 103's IOptionsManager, so the
// cast of the COM object succeeds, and called through IDispatch by name, so the one member needs no
// place in the interface's vtable.
using System.Runtime.InteropServices;

namespace NetNGOptMan
{
    /// <summary>
    /// Reads the installation's options by key.
    /// </summary>
    [ComImport]
    [Guid("A18DA11D-3CBC-4614-8D64-955818822CAF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOptionsManager
    {
        /// <summary>
        /// The value of the option, or defaultValue when it is not set.
        /// </summary>
        string GetOption(string key, string defaultValue);
    }
}
