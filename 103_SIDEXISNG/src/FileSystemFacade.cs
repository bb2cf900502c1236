using System;
using System.IO;
using VelnoLin.Tools.Documents;
namespace SIDEXISNG
{
    /// <summary>
    /// Allows to conveniently retrieve file system information relevant in Sidexis context.
    /// </summary>
    public class FileSystemFacade
    {
        // lazy initialized when calling specialNameRepository need to be established
        private string _sidexisPath;
        private string _pdataPath;
        private Action _initializeFileSystemFacade;

        /// <summary>
        /// Initializes new instance using repository to get special names (like SidexisPath or DBDataPath).
        /// </summary>
        /// <param name="specialNameRepository"></param>
        public FileSystemFacade(SpecialNameRepository specialNameRepository)
        {
            // The repository is not read here. Both paths are read from it on the first public
            // call, so a facade can be built before the repository can answer.
            _initializeFileSystemFacade = CreateInitializeAction(specialNameRepository);
        }

        /// <summary>
        /// Retrieve file path object relative to known locations.
        /// </summary>
        /// <param name="strFile">Full path to an existing file, "xab.ini" or a file relative to the Sidexis path</param>
        /// <returns>File path.</returns>
        public FilePath BuildFilePath(string strFile)
        {
            // Must run before either path field is used, since the fields stay null until then.
            _initializeFileSystemFacade();
            // Any existing file, absolute or relative to the current directory, wins over both
            // known folders.
            if (File.Exists(strFile))
            {
                return new FilePath(strFile);
            }
            // Only this one name, in any casing, resolves against the data folder. Every other
            // name resolves against the install folder.
            if (String.Compare(strFile, "xab.ini", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new FilePath(Path.Combine(_pdataPath, "xab.ini"));
            }
            return new FilePath(Path.Combine(_sidexisPath, strFile));
        }

        /// <summary>
        /// Tries to find a matching plug-in directory and creates one (including an assigned description file)
        /// when required plug-in is unknown.
        /// </summary>
        /// <param name="requestedName">The desired plug-in directory.</param>
        /// <param name="clsid">The ident that needs to be assigned to the plug-in.</param>
        /// <returns>Path to the plug-in directory.</returns>
        public string ProvidePluginDirectory(string requestedName, string clsid)
        {
            _initializeFileSystemFacade();

            // first try to find an existing plug-in directory for the clsid
            var pluginDirPath = FindPluginDirectory(requestedName, clsid);
            if (pluginDirPath != null)
            {
                return pluginDirPath;
            }

            // plug-in is unknown yet; create it
            var directory = Path.Combine(_pdataPath, "Plugins");
            var fullPluginPath = Path.Combine(directory, requestedName);
            var clsidPluginPath = Path.Combine(directory, clsid);
            // The requested name is used as the folder unless such a folder already exists. That
            // folder did not match the clsid, so a folder named after the clsid is created
            // instead.
            if (!Directory.Exists(fullPluginPath))
            {
                return CreatePluginPath(fullPluginPath, clsid);
            }
            return CreatePluginPath(clsidPluginPath, clsid);
        }

        private string FindPluginDirectory(string requestedName, string requestedClsid)
        {
            var directory = Path.Combine(_pdataPath, "Plugins");
            var requestedFullPath = Path.Combine(directory, requestedName);
            string pluginDirPath = Path.Combine(directory, requestedClsid);
            // A folder named exactly after the clsid counts as a match without reading any ident
            // file.
            if (Directory.Exists(pluginDirPath))
            {
                return pluginDirPath;
            }
            if (Directory.Exists(requestedFullPath))
            {
                var identIniPath = Path.Combine(requestedFullPath, "ident.ini");
                // Throws if the folder exists but holds no ident file, because the stream is
                // requested without creation.
                using (Stream stream = new FilePath(identIniPath).VerifyReadableStream())
                {
                    var existingClsid = stream.LoadIniDocument().ReadSingleValue("Identification", "Clsid");
                    switch (true)
                    {
                        // existing Clsid matches our requested
                        case true when existingClsid.Equals(
                            requestedClsid,
                            StringComparison.InvariantCultureIgnoreCase):
                            return requestedFullPath;

                        default:
                            return null;
                    }
                }
            }
            return null;
        }

        private static string CreatePluginPath(string path, string clsid)
        {
            Directory.CreateDirectory(path);

            var iniDocument = new IniDocument();
            iniDocument.WriteSingleValue("Identification", "Clsid", clsid);
            // The path is built with a backslash separator, so the ident file lands inside the new
            // folder on Windows.
            var identIniFile = new FilePath(path + "\\ident.ini");
            iniDocument.Save(identIniFile.CompletePath);

            return path;
        }

        private Action CreateInitializeAction(SpecialNameRepository specialNameRepository)
        {
            return () =>
            {
                _sidexisPath = specialNameRepository.SidexisPath;
                _pdataPath = specialNameRepository.DBDataPath;

                // Replaces itself with a no-op, so the repository is read only once and later
                // values it returns are never seen.
                _initializeFileSystemFacade = () => { };
            };
        }
    }
}
