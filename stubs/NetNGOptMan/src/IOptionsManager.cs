// Stands in for the COM interop assembly NetNGOptMan of the imaging server's options manager
// (ProgID "SIDEXISNG.OptionsManager"): only the interface the callers cast the COM object to,
// with the one member they call.
namespace NetNGOptMan
{
    /// <summary>
    /// Reads the installation's options by key.
    /// </summary>
    public interface IOptionsManager
    {
        /// <summary>
        /// The value of the option, or defaultValue when it is not set.
        /// </summary>
        string GetOption(string key, string defaultValue);
    }
}
