/*
 * Builds the name-keyed delegate tables that a SpecialNameHandler uses to read, write and trigger
 * special names. The getter and setter tables use case-insensitive keys. Each entry is a lambda or
 * method group, so the repository, the printer list or the handler options are reached only when
 * an entry is invoked, not when the table is built. Three getters create their directory as a side
 * effect of being read. The central license server entries first look up a system name and then
 * read or write the option that name points to.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SIDEXISNG
{
		public static class SpecialNameHandlerExtensions
    {
        /// <summary>
        /// Each call builds a fresh dictionary whose delegates capture the passed repository,
        /// printer list and handler, so later changes to those objects show through on every read.
        /// Both "ToothScheme" and "sidexis.ini/config/schemeus" read the same repository property.
        /// "StandardDiagnoses" ignores the repository and always yields an empty string.
        /// </summary>
        public static Dictionary<string, Func<string>> BuildSpecialNameGetters(this SpecialNameHandler specialNameHandler, SpecialNameRepository specialNameRepository, AvailablePrinters availablePrinters)
        {
            // InvariantCultureIgnoreCase lets callers write "logpath" or "LOGPATH" for "LogPath".
            // It also means two keys differing only in case would collide, and the collection
            // initializer would throw on the duplicate Add.
            return new Dictionary<string, Func<string>>(StringComparer.InvariantCultureIgnoreCase)
            {
                {"AvailablePrinters", availablePrinters.GetPrinterXML},
                {"CacheRoot", () => CreatePathIfItIsNotExisting(specialNameRepository.CacheRoot)},
                {"CentralLicSrv", specialNameHandler.GetCentralLicServer},
                {"CentralEraserPluginPath", () => specialNameRepository.CentralEraserPluginPath },
                {"CentralSettingsPath", () => CreatePathIfItIsNotExisting(specialNameRepository.CentralSettingsPath)},
                {"DBDataPath", () => specialNameRepository.DBDataPath},
                {"DBDataPathLegacy", () => specialNameRepository.DBDataPathLegacy},
                {"DBDataPathMaster", () => specialNameRepository.DBDataPathMaster},
                {"DBStationMaster", () => specialNameRepository.DBStationMaster},
                {"LogPath", () => CreatePathIfItIsNotExisting(specialNameRepository.LogPath)},
                {"ModulesPath", () => specialNameRepository.ModulesPath},
                {"OptManProbing", () => specialNameRepository.OptManProbing},
                {"PracticeLogoFile", () => specialNameRepository.PracticeLogoFile},
                {"SharedPath", () => specialNameRepository.SharedPath},
                {"Sidexis4Path", () => specialNameRepository.Sidexis4Path},
                {"SidexisInfo", () => specialNameRepository.SidexisInfo},
                {"SidexisSecuredAppServiceRootUrl", () => specialNameRepository.SidexisSecuredAppServiceRootUrl},
                {"SidexisHighlySecuredAppServiceRootUrl", () => specialNameRepository.SidexisHighlySecuredAppServiceRootUrl},
                {"sidexis.ini/config/schemeus", () => specialNameRepository.ToothScheme},
                {"sidexis.ini/config/ShowPatientData", () => specialNameRepository.ShowPatientData},
                {"SidexisLogoFile", () => specialNameRepository.SidexisLogoFile},
                {"SidexisPath", () => specialNameRepository.SidexisPath},
                {"Sifiledb.ini/Emigration/ForgetMax", () => specialNameRepository.ForgetMax},
                {"Sifiledb.ini/Emigration/ForgetStart", () => specialNameRepository.ForgetStart},
				{"Sifiledb.ini/Emigration/ForgetKeepDays", () => specialNameRepository.ForgetKeepDays},
                {"Sifiledb.ini/Emigration/ForgetTestInterval", () => specialNameRepository.ForgetTestInterval},
                {"Sifiledb.ini/Emigration/ForgetableTypeXC", () => specialNameRepository.ForgetableTypeXC},
                {"Sifiledb.ini/Emigration/ForgetableTypeXI", () => specialNameRepository.ForgetableTypeXI},
                {"Sifiledb.ini/Emigration/ForgetableTypeXP", () => specialNameRepository.ForgetableTypeXP},
                {"Sifiledb.ini/Emigration/ForgetableTypeXS", () => specialNameRepository.ForgetableTypeXS},
                {"Sifiledb.ini/Emigration/ForgetableTypeVI", () => specialNameRepository.ForgetableTypeVI},
                {"Sifiledb.ini/Emigration/ForgetableTypeXV", () => specialNameRepository.ForgetableTypeXV},
                {"Sifiledb.ini/Emigration/ForgetableTypeX?", () => specialNameRepository.ForgetableTypeX},
                {"Sifiledb.ini/Emigration/ForgetableTypeV?", () => specialNameRepository.ForgetableTypeV},
				{"SiMoConFile", () => specialNameRepository.SiMoConFile},
                {"SiteCollection", () => specialNameRepository.SiteCollection},
                {"SiteCurrent", () => specialNameRepository.SiteCurrent},
                {"StandardDiagnoses", () => string.Empty},
                {"SystemLanguage", () => specialNameRepository.SystemLanguage},
                {"ToothScheme", () => specialNameRepository.ToothScheme},
                {"UserLanguage", () => specialNameRepository.UserLanguage}
            };
        }

        /// <summary>
        /// Only a subset of the getter names is writable. A name missing here, such as "LogPath",
        /// has no setter entry even though it has a getter.
        /// </summary>
        public static Dictionary<string, Action<string>> BuildSpecialNameSetters(this SpecialNameHandler specialNameHandler, SpecialNameRepository specialNameRepository, AvailablePrinters availablePrinters)
        {
            // Keys ending in "?" are literal text, not wildcards.
            // "Sifiledb.ini/Emigration/ForgetableTypeX?" must be matched exactly, apart from case.
            return new Dictionary<string, Action<string>>(StringComparer.InvariantCultureIgnoreCase)
            {
                {"ToothScheme", value => specialNameRepository.ToothScheme = value},
                {"AvailablePrinters", value => availablePrinters.SetPrinterXML(value)},
                {"SiteCurrent", value => specialNameRepository.SiteCurrent = value},
                {"CentralLicSrv", value => specialNameHandler.SetOption("xab.ini/NGServer/" + specialNameHandler.GetOption("xab.ini/NGServer/CentralLicSrv", "INVALID"), value)},
                {
					"SiMoConFile", value => specialNameRepository.SiMoConFile = value
				},
                {
					"Sifiledb.ini/Emigration/ForgetMax", value => specialNameRepository.ForgetMax = value
				},
                {"Sifiledb.ini/Emigration/ForgetStart", value => specialNameRepository.ForgetStart = value},
                {
					"Sifiledb.ini/Emigration/ForgetKeepDays", value => specialNameRepository.ForgetKeepDays = value
				},
                {
					"Sifiledb.ini/Emigration/ForgetTestInterval", value => specialNameRepository.ForgetTestInterval = value
				},
                {"Sifiledb.ini/Emigration/ForgetableTypeXC", value => specialNameRepository.ForgetableTypeXC = value},
                {"Sifiledb.ini/Emigration/ForgetableTypeXI", value => specialNameRepository.ForgetableTypeXI = value},
                {"Sifiledb.ini/Emigration/ForgetableTypeXP", value => specialNameRepository.ForgetableTypeXP = value},
                {"Sifiledb.ini/Emigration/ForgetableTypeXS", value => specialNameRepository.ForgetableTypeXS = value},
                {"Sifiledb.ini/Emigration/ForgetableTypeVI", value => specialNameRepository.ForgetableTypeVI = value},
                {"Sifiledb.ini/Emigration/ForgetableTypeXV", value => specialNameRepository.ForgetableTypeXV = value},
                {"Sifiledb.ini/Emigration/ForgetableTypeX?", value => specialNameRepository.ForgetableTypeX = value},
                {"Sifiledb.ini/Emigration/ForgetableTypeV?", value => specialNameRepository.ForgetableTypeV = value}
            };
        }

		// Actions that DO NOT need any parameters;
	    public static Dictionary<string, Action> BuildSpecialActionPerformer(this SpecialNameHandler specialNameHandler, SIDEXISNG.OptMan.SpecialNames.SpecialActionRepository specialActionRepository)
	    {
		    // No comparer is passed, so unlike the getter and setter tables, action names here are
		    // matched case-sensitively.
		    return new Dictionary<string, Action>()
		    {
			    {"SyncSLIDASettingsToSidexis4", specialActionRepository.SyncSLIDASettingsToSidexis4}
		    };
	    }
	    /// <summary>
	    /// Returns the path unchanged so getters can wrap a repository property in one expression.
	    /// </summary>
	    private static string CreatePathIfItIsNotExisting(string path)
        {
            // Directory.Exists returns false for null, empty or a path that names a file. The
            // later CreateDirectory call then throws for null or empty input or an existing file,
            // and the exception reaches whoever invoked the getter.
            if (!Directory.Exists(path))
            {
                // CreateDirectory also creates any missing parent directories. A deep LogPath
                // therefore needs no separate setup.
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
		/// Gets the central license server configured for the current system
        /// </summary>
        private static string GetCentralLicServer(this object specialNameHandler)
        {
            // Resolution takes two steps. First the system name is read from CentralLicSrv,
            // defaulting to "INVALID". Then the option keyed by that name is returned. The cast
            // makes this throw InvalidCastException if the object is not a SpecialNameHandler.
            var systemName = ((SpecialNameHandler)specialNameHandler).GetOption("xab.ini/NGServer/CentralLicSrv", "INVALID");
            // If no option exists for the resolved system name, the result is an empty string
            // rather than the "INVALID" default used in the first lookup.
            return ((SpecialNameHandler)specialNameHandler).GetOption($"xab.ini/NGServer/{systemName}", string.Empty);
        }
    }
}
