/*
 * Holds a client machine's identity, OS details, regional settings and startup timings as settable
 * properties with no serialization attributes, unlike the server-side counterpart. Each startup
 * time is nullable, so null stays distinct from a zero duration.
 */
using System;

namespace Evvovik.SystemHealth.Contracts {

    public class ClientSystemInformation {
        public string MachineName { get; set; }

        public string CpuType { get; set; }

        public string OsVersion { get; set; }

        public string OsLastUpdate { get; set; }

        public TimeSpan? CoreModulesStartupTime { get; set; }

        public TimeSpan? ExtensionModulesStartupTime { get; set; }

        public TimeSpan? ApiExtensionsStartupTime { get; set; }

        public TimeSpan? ModulesTotalStartupTime { get; set; }

        public TimeSpan? MainWindowStartupTime { get; set; }

        public bool IsNorvalinSuiteLoaded { get; set; }

        public string Calendar { get; set; }

        public string Language { get; set; }

        public string NumberFormat { get; set; }
    }
}
