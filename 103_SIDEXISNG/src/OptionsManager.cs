/*
 * Exposes option storage, INI section listing and plug-in directory lookup to COM clients. Option
 * reads and writes go to the special-name handler, while INI files and plug-in folders are
 * resolved through the file system facade. Most public entry points log their input, run the work
 * inside a CatchAll wrapper and log the result. Exceptions are turned into a fallback value
 * instead of crossing the COM boundary: an empty string, the caller's default or an error code.
 * Register and Unregister run only when regasm registers or unregisters the type as a local
 * server.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Documents;
using VelnoLin.Tools.Extensions;
using Evvovik.OptionsManager.Contracts;

namespace SIDEXISNG
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("A18DA11D-3CBC-4614-8D64-955818822CAF")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class OptionsManager : ReferenceCountedObject, IOptionsManager
    {
        private readonly FileSystemFacade _fileSystemFacade;
        private readonly SpecialNameHandler _specialNameHandler;

        public ILogger Logger { get; set; }

        public OptionsManager()
        {
        }

        /// <summary>
        /// The instance the class factory hands to a COM client: options go through the special-name handler, plug-in
        /// folders through the file system facade.
        /// </summary>
        public OptionsManager(FileSystemFacade fileSystemFacade, SpecialNameHandler specialNameHandler, ILoggerService loggerService)
        {
            _fileSystemFacade = fileSystemFacade ?? throw new ArgumentNullException(nameof(fileSystemFacade));
            _specialNameHandler = specialNameHandler ?? throw new ArgumentNullException(nameof(specialNameHandler));
            // The logger is named after the runtime type, so a subclass logs under its own name.
            Logger = (loggerService ?? throw new ArgumentNullException(nameof(loggerService))).GetLogger(GetType());
        }

        string IOptionsManager.get_CentralPluginDirectory(string varClsid, string varRequestedDir)
        {
            // COM callers reach the indexer through this explicit implementation, so both paths
            // share the same logging and exception handling.
            return this[varClsid, varRequestedDir];
        }

        public string this[string clsid, string requestedDir]
        {
            get
            {
                Logger.Debug("get_CentralPluginDirectory: strCLSID=" + clsid + " strRequestedName=" + requestedDir);
                // Missing arguments, failed assertions or facade errors all produce string.Empty
                // here rather than an exception.
                var result = CatchAllExtensions.CatchAll(
                    () => GetPluginDirectoryInternal(clsid, requestedDir),
                    string.Empty,
                    Logger);
                Logger.Debug("Result: " + result);
                return result;
            }
        }

        [ComRegisterFunction]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static void Register(Type type)
        {
            try
            {
                // The exception message is printed to the console and then rethrown, so regasm
                // reports the failure and registration does not finish silently.
                ComHelper.RegasmRegisterLocalServer(type);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        [ComUnregisterFunction]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static void Unregister(Type type)
        {
            try
            {
                ComHelper.RegasmUnregisterLocalServer(type);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        public string GetOption(string strOption, string strDefault)
        {
            return _specialNameHandler.GetOption(strOption, strDefault);
        }

        public int GetOptionLong(string option, int defaultValue)
        {
            Logger.Debug(string.Format("GetOptionLong: option={0} defaultValue={1}", option, defaultValue));
            // The default is turned into an invariant string so an unset option parses back to it,
            // for example 5 gives "5" and then 5. A stored value such as "abc" makes int.Parse
            // throw, and the wrapper then returns defaultValue.
            int result = CatchAllExtensions.CatchAll(
                () => int.Parse(_specialNameHandler.GetOption(option, defaultValue.ToString(System.Globalization.CultureInfo.InvariantCulture))),
                defaultValue,
                Logger);
            Logger.Debug(string.Format("Result: {0}", result));
            return result;
        }

        public int SetOption(string strOption, string strValue)
        {
            return _specialNameHandler.SetOption(strOption, strValue);
        }

        public int SetOptionLong(string option, int value)
        {
            Logger.Debug(string.Format("SetOptionLong: option={0} value={1}", option, value));
            // The value is written with the invariant culture so GetOptionLong can parse it back,
            // for example 1234 is stored as "1234" with no group separator.
            return CatchAllExtensions.CatchAllAndProvideErrorCode(
                () => _specialNameHandler.SetOption(option, value.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                0, -1, Logger);
        }

        public string GetSectionNames(string FileName)
        {
            Logger.Debug("GetSectionNames: FileName=" + FileName);
            var result = CatchAllExtensions.CatchAll(
                () => GetSectionNamesInternal(FileName),
                string.Empty,
                Logger);
            Logger.Debug("Result: " + result);
            return result;
        }

        private string GetSectionNamesInternal(string fileName)
        {
            var file = (FilePath)_fileSystemFacade.BuildFilePath(fileName);

            // Files without the ".ini" extension return an empty string without being opened.
            if (file.FileExtension != ".ini")
                return string.Empty;

            using (var stream = file.VerifyReadableStream(false))
            {
                // Section names are joined with "\n", so sections A and B give "A\nB". If there
                // are no sections, Aggregate without a seed throws, and GetSectionNames returns an
                // empty string.
                return stream.LoadIniDocument()
                    .SectionNames
                    .Select(section => section.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    .Aggregate((current, next) => current + "\n" + next);
            }
        }

        private string GetPluginDirectoryInternal(string strClsid, string strRequestedName)
        {
            // If an assertion fails, the indexer's CatchAll catches it and the caller gets an
            // empty string.
            Assertion.NotNullOrEmpty(strClsid, () => strClsid);
            Assertion.NotNullOrEmpty(strRequestedName, () => strRequestedName);

            // A trailing backslash is always appended, so callers can add a file name directly.
            return _fileSystemFacade.ProvidePluginDirectory(strRequestedName, strClsid) + @"\";
        }
    }
}
