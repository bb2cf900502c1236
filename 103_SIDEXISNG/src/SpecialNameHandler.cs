using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Documents;
using VelnoLin.Tools.Exceptions;

namespace SIDEXISNG
{
    /// <summary>
    ///   Class to handle options that are not stored in the database.
    ///   This means ini-files, xml-files and so on.
    /// </summary>
    public class SpecialNameHandler
    {
        /// <summary>
        ///   Dictionary to handle special names
        /// </summary>
        private readonly Dictionary<string, Func<string>> _specialNameGetter;

        /// <summary>
        ///   Dictionary to handle special names
        /// </summary>
        private readonly Dictionary<string, Action<string>> _specialNameSetter;

        /// <summary>
        ///   Dictionary for special action names
        /// </summary>
        private readonly Dictionary<string, Action> _specialActionPerformer;

        /// <summary>
        ///   Shared instance of the ILogger interface
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        ///   An instance of the FileSystemFacade to access the filesystem
        /// </summary>
        private readonly FileSystemFacade _fileSystemFacade;

        /// <summary>
        ///   Builds the special-name tables over the repositories, and the printer listing of the printer factory's
        ///   folder; options that are no special name are read from and written to the files the facade finds.
        /// </summary>
        public SpecialNameHandler(
            FileSystemFacade fileSystemFacade,
            SpecialNameRepository specialNameRepository,
            SIDEXISNG.OptMan.SpecialNames.SpecialActionRepository specialActionRepository,
            SIDEXISNG.OptMan.PrinterFactory printerFactory,
            ILoggerService loggerService)
        {
            _fileSystemFacade = fileSystemFacade ?? throw new ArgumentNullException(nameof(fileSystemFacade));
            _logger = (loggerService ?? throw new ArgumentNullException(nameof(loggerService))).GetLogger(GetType());
            var availablePrinters = printerFactory.GetAvailablePrinters();
            _specialNameGetter = this.BuildSpecialNameGetters(specialNameRepository, availablePrinters);
            _specialNameSetter = this.BuildSpecialNameSetters(specialNameRepository, availablePrinters);
            _specialActionPerformer = this.BuildSpecialActionPerformer(specialActionRepository);
        }

        /// <summary>
        ///   Returns a value containing the requested configuration optionOf the requested option.
        /// </summary>
        /// <param name="option">
        ///   The option to be retrieved.
        /// </param>
        /// <param name="defaultValue">
        ///   The default value to be returned.
        /// </param>
        /// <returns>
        ///   The retrieved configuration value.
        /// </returns>
        public string GetOption(string option, string defaultValue)
        {
            string result = null;

            _logger.Debug($"[GetOption] Option = '{option}' Default = '{defaultValue}'");

            // Any exception from the lookup, including a missing file, bad key shape or unknown
            // path, is logged, and defaultValue is returned instead.
            result = CatchAllExtensions.CatchAll(() =>
            {
                return GetOptionInternal(option);
            }, defaultValue, _logger);

            _logger.Debug($"[GetOption] Result = '{result}'");

            return result;
        }
        
        /// <summary>
        ///   Store the given parameter value with the given option.
        /// </summary>
        /// <param name="option">
        ///   The option to be set.
        /// </param>
        /// <param name="value">
        ///   The value to be set.
        /// </param>
        /// <returns>
        ///   0 | The value has been stored successfully
        ///   -1 | An unexpected error has occurred.
        /// </returns>
        public int SetOption(string option, string value)
        {
            var result = 0;

            _logger.Debug($"[SetOption] Option = '{option}' Value = '{value}'");

            // The initial 0 is the value reported on success, and -1 is returned when the set
            // throws.
            result = CatchAllExtensions.CatchAllAndProvideErrorCode(() =>
            {
                SetOptionInternal(option, value);
            },
                                                     result,
                                                     -1,
                                                     _logger);

            _logger.Debug($"[SetOption] Result = '{result}'");

            return result;
        }

        /// <summary>
        ///   Handle internal logic for setting the given option.
        /// </summary>
        /// <param name="key">
        ///   The option to be set.
        /// </param>
        /// <param name="value">
        ///   The value to be set.
        /// </param>
        private void SetOptionInternal(string key, string value)
        {
            // Order matters here. Actions are checked first, then writable special names, and only
            // then the file-backed option. A key registered in more than one place is handled by
            // the first match.
            if (IsSpecialAction(key, value))
            {
                _logger.Debug($"[SetOptionInternal] Performing special action [{value}]");
                PerformSpecialAction(value);
                return;
            }

            if (IsWriteableSpecialName(key))
            {
                _logger.Debug($"[SetOptionInternal] Setting special name [{key}]");
                WriteSpecialName(key, value);
                return;
            }

            _logger.Debug("[SetOptionInternal] Setting standard option");
            SetStandardOption(key, value);
        }

        /// <summary>
        ///   Shared code to get an option.
        /// </summary>
        /// <param name="option">
        ///   The requested option.
        /// </param>
        /// <returns>
        ///   The requested option string.
        /// </returns>
        private string GetOptionInternal(string option)
        {
            // Readable and writable special names are kept in separate tables. A name may have a
            // getter without a setter, in which case writes to it go to the file path instead.
            if (!IsReadableSpecialName(option))
            {
                return GetStandardOption(option);
            }

            return GetSpecialName(option);
        }

        /// <summary>
        ///   Check if the given string is a special name which can be set.
        /// </summary>
        /// <param name="str">
        ///   The string to check.
        /// </param>
        /// <returns>
        ///   true, if the string is a special name.
        /// </returns>
        private bool IsWriteableSpecialName(string str)
        {
            // Lookup is by exact dictionary key. A null key throws ArgumentNullException, which
            // the public callers turn into the default value or -1.
            return _specialNameSetter.ContainsKey(str);
        }

        /// <summary>
        ///   Check if the given string is a special name which can be read.
        /// </summary>
        /// <param name="specialName">
        ///   The string to check.
        /// </param>
        /// <returns>
        ///   true, if the string is a special name.
        /// </returns>
        private bool IsReadableSpecialName(string specialName)
        {
            return _specialNameGetter.ContainsKey(specialName);
        }

        /// <summary>
        ///   Check if the given action is a special action.
        /// </summary>
        /// <param name="actionKey">
        ///   The string to check.
        /// </param>
        /// <param name="actionName">
        ///   The name of the special action.
        /// </param>
        /// <returns>
        ///   true, if the action name is part of the known special actions
        /// </returns>
        private bool IsSpecialAction(string actionKey, string actionName)
        {
            // Only this fixed key routes to the action table, and the value names the action to
            // run. If the key matches but the value is not a registered action, this returns false
            // and the call goes on to the special-name and file paths with the same key.
            if (actionKey == "{4F7310B1-1C46-4A7E-95C8-32FCECE48034}")
            {
                return _specialActionPerformer.ContainsKey(actionName);
            }

            return false;
        }

        /// <summary>
        ///   Handle special name value to be written.
        /// </summary>
        /// <param name="specialNameKey">
        ///   Character string containing key to retrieve special name value.
        /// </param>
        /// <param name="specialKeyValue">
        ///   Value to be set to given key.
        /// </param>
        private void WriteSpecialName(string specialNameKey, string specialKeyValue)
        {
            // This repeats the check from IsWriteableSpecialName so the method keeps its own
            // precondition when called directly.
            if (!_specialNameSetter.ContainsKey(specialNameKey))
            {
                throw new ArgumentException("specialNameKey");
            }

            _specialNameSetter[specialNameKey](specialKeyValue);
        }

        /// <summary>
        ///   Handle special name value to be read.
        /// </summary>
        /// <param name="specialName">
        ///   Character string containing key to retrieve special name value.
        /// </param>
        /// <returns>
        ///   Character string with special name of given key.
        /// </returns>
        private string GetSpecialName(string specialName)
        {
            if (_specialNameGetter.ContainsKey(specialName))
            {
                return _specialNameGetter[specialName]();
            }

            // GetOptionInternal checks the getter table before calling this, so the throw only
            // matters for other callers.
            throw new OwsInvalidArgumentException("GetSpecialName {0}", specialName);
        }

        /// <summary>
        ///   Handle option value to be read from ini or xml file.
        ///   The key must complete as follows:
        ///   "<filename relative to framework path>/<fragment of xpath/section name/section key>"
        ///   Examples:
        ///   "IxswStdTemplates/GLOBAL/MD5Sum"
        ///   "IxswXmlConfTemplates/sidexisXG/mainWnd/mainWnd/backgroundimage"
        /// </summary>
        /// <param name="keyPath">
        ///   Character string containing key to retrieve value of.
        /// </param>
        /// <returns>
        ///   Character string with value of given key.
        /// </returns>
        private string GetStandardOption(string keyPath)
        {
            _logger.Debug("GetStandardOption: keyPath  = '" + keyPath + "'");

            // The first '/'-separated segment is always the file name passed to the facade. A key
            // without '/' gives a single segment, which no extension case below accepts.
            var splitted = keyPath.Split('/');
            var fileParts = splitted[0];

            _logger.Debug("GetStandardOption: filename = '" + fileParts + "'");

            var filePath = _fileSystemFacade.BuildFilePath(fileParts);

            _logger.Debug("GetStandardOption: filePath.FileExtension = '" + filePath.FileExtension + "'");

            using (Stream fileStream = filePath.VerifyReadableStream(false))
            {
                switch (filePath.FileExtension)
                {
                    case ".ini":
                        // For INI files, two segments read a whole section and three read one
                        // value. "IxswStdTemplates/GLOBAL/MD5Sum" reads key MD5Sum in section
                        // GLOBAL. Any other count throws.
                        if (splitted.Length == 2)
                        {
                            var iniDoc = fileStream.LoadIniDocument();
                            return iniDoc.ReadCompleteSection(splitted[1]);
                        }

                        if (splitted.Length == 3)
                        {
                            var iniDoc = fileStream.LoadIniDocument();
                            return iniDoc.ReadSingleValue(splitted[1], splitted[2]);
                        }

                        throw new ArgumentException($"Number of options must be 2 or 3 - given length {splitted.Length}", "keyPath");
                    case ".xml":
                        if (splitted.Length >= 2)
                        {
                            // The XPath fragment is everything after the first '/'.
                            // "IxswXmlConfTemplates/sidexisXG/mainWnd/mainWnd/backgroundimage"
                            // gives "sidexisXG/mainWnd/mainWnd/backgroundimage". TrimStart drops
                            // extra slashes, so "file//a/b" also gives "a/b".
                            var xpathFragment = keyPath.Substring(fileParts.Length + 1).TrimStart('/');
                            var xmlDocument = fileStream.LoadXmlDocument();
                            var xpathValue = xmlDocument.ReadXmlValue(xpathFragment);

                            // A null result means the path did not resolve. Throwing turns this
                            // into the caller's default value through GetOption.
                            if (xpathValue != null) return xpathValue;

                            throw new ArgumentException("Option " + keyPath + " not found or invalid", "keyPath");
                        }

                        throw new ArgumentException($"options length must be 2 - given length {splitted.Length}", "keyPath");
                    default:
                        break;
                }

                // This is reached only for extensions other than .ini and .xml. Every handled case
                // returns or throws earlier.
                throw new ArgumentException("key");
            }
        }

        /// <summary>
        ///   Set the given option to the given value. The option must complete as follows:
        ///   "<filename relative to framework path>/<fragment of xpath/section name/section key>"
        ///   Examples:
        ///   "IxswStdTemplates/GLOBAL/MD5Sum"
        ///   "IxswXmlConfTemplates/sidexisXG/mainWnd/mainWnd/backgroundimage"
        /// </summary>
        private void SetStandardOption(string keyPath, string value)
        {
            var splitted = keyPath.Split('/');
            var filename = splitted[0];
            var filePath = _fileSystemFacade.BuildFilePath(filename);
            var extension = filePath.FileExtension;

            switch (extension)
            {
                case ".ini":
                    {
                        // Counts above three pass this check but are rejected by the inner switch
                        // before anything is written.
                        if (splitted.Length >= 2)
                        {
                            var section = splitted[1];

                            using (var fileStream = filePath.VerifyReadableStream(true))
                            {
                                var inifile = fileStream.LoadIniDocument();

                                switch (splitted.Length)
                                {
                                    case 3:
                                        inifile.WriteSingleValue(splitted[1], splitted[2], value);
                                        break;

                                    // With only a section given, the value replaces the whole
                                    // section contents rather than a single key.
                                    case 2:
                                        inifile.WriteCompleteSection(section, value);
                                        break;

                                    default:
                                        throw new ArgumentException("key");
                                }

                                // The changes exist only in memory until this save. An exception
                                // before it leaves the file unchanged.
                                inifile.Save(filePath.CompletePath);
                            }

                            return;
                        }
                    }

                    // Reached only when the INI key has no section segment, since the block above
                    // returns on every other path.
                    throw new ArgumentException("key");
                case ".xml":
                    {
                        if (splitted.Length >= 2)
                        {
                            // The fragment is built the same way as on the read path, so reads and
                            // writes with the same key address the same node.
                            var xpathFragment = keyPath.Substring(filename.Length + 1).TrimStart('/');
                            var xmlDocument = new System.Xml.XmlDocument();

                            // Exceptions from loading, writing or saving the XML are logged here
                            // and rethrown. In that case SetOption returns -1.
                            try
                            {
                                _logger.Debug("Attempt to load xml document...");

                                xmlDocument.Load(filePath.CompletePath);

                                _logger.Debug("Attempt to load xml document... done!");
                                _logger.Debug("Attempt to write xml document...");
                                _logger.Info($@"Document = '{filePath.CompletePath}' XPath = '{xpathFragment}' Value = '{value}'");

                                xmlDocument.WriteXmlValue(xpathFragment, value);

                                _logger.Debug("Attempt to write xml document... done!");
                                _logger.Debug("Attempt to save xml document...");

                                xmlDocument.Save(filePath.CompletePath);

                                _logger.Debug("Attempt to save xml document... done!");
                            }
                            catch (Exception e)
                            {
                                _logger.Info("Failed to access xml document!", e);
                                throw;
                            }

                            return;
                        }
                    }

                    throw new ArgumentException("key");
                default:
                    {
                        throw new ArgumentException("key");
                    }
            }
        }

        /// <summary>
        ///   Perform a special action using the action dictionary
        /// </summary>
        /// <param name="key">
        ///   The key of the action
        /// </param>
        private void PerformSpecialAction(string key)
        {
            // The key must exist. An unknown key throws KeyNotFoundException, which SetOption
            // reports as -1. The only caller checks the table first.
            _specialActionPerformer[key]();
        }
    }
}
