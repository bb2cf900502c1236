using System;
using System.IO;

namespace Evvovik.Business.Provisioning.Global
{
    public static class Sidexis4ServiceGlobalInfo
    {
        /// <summary>The server's Windows service restarts one minute after each of its first three failures.</summary>
        public static readonly int[] WindowsServiceRestartDelayValues = { 60000, 60000, 60000 };
    }

    public static class Sidexis4ServiceVersionGlobalInfo
    {
        /// <summary>4.3.2, the first version that keeps the stations' layout configuration on the media share.</summary>
        public static readonly Version Sidexis4V432 = new Version(4, 3, 2);
    }

    public static class DuplicatePatientsGlobalSettings
    {
        /// <summary>The repair scripts for duplicate patients, shipped on the media share with the setup.</summary>
        public static string GetDuplicatePatientsSqlRepairScriptFolder(string mediaShareFastPath) =>
            Path.Combine(mediaShareFastPath, "Setup", "Sidexis4", "Tools", "DuplicatePatients");

        /// <summary>The repair's report, on the secure media share.</summary>
        public static string GetDuplicatePatientsLogFullFileName(string secureMediaShareFastPath) =>
            Path.Combine(secureMediaShareFastPath, "Logs", "DuplicatePatientsAutoRepair.log");
    }
}
