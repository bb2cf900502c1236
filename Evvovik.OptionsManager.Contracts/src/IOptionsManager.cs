using System.Runtime.InteropServices;

namespace Evvovik.OptionsManager.Contracts
{
    /// <summary>
    /// The COM interface of the options manager server: the classic programs read and write their options and
    /// get their plug-in folders through it.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("A18DA11D-3CBC-4614-8D64-955818822CAF")]
    public interface IOptionsManager
    {
        /// <summary>
        /// The central plug-in folder of the plug-in <paramref name="varClsid"/> (made when missing), with a trailing backslash.
        /// </summary>
        string get_CentralPluginDirectory(string varClsid, string varRequestedDir);

        /// <summary>
        /// The value of the option, or <paramref name="strDefault"/> when it is not set.
        /// </summary>
        string GetOption(string strOption, string strDefault);

        /// <summary>
        /// The option as a number, or <paramref name="defaultValue"/> when it is not set or no number.
        /// </summary>
        int GetOptionLong(string option, int defaultValue);

        /// <summary>
        /// Sets the option; 0 on success.
        /// </summary>
        int SetOption(string strOption, string strValue);

        /// <summary>
        /// Sets the option to a number; 0 on success.
        /// </summary>
        int SetOptionLong(string option, int value);

        /// <summary>
        /// The section names of an INI file, one per line.
        /// </summary>
        string GetSectionNames(string FileName);
    }
}
