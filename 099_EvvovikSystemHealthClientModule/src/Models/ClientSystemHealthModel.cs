/*
 * Collects client diagnostics into ClientSystemInformation objects through two independent async
 * entry points, each running a synchronous gatherer on the thread pool with Task.Run. One path
 * reads the OS details, the machine name and the recorded startup durations of named actions from
 * SystemInformationHelper. The other reads only the last Windows update info. The class holds no
 * fields, so the two calls share no state and need no order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ClientModule.Models
{
    public class ClientSystemHealthModel : IClientSystemHealthModel
    {
        public async Task<ClientSystemInformation> GetSystemInformationAsync(CancellationToken cancellationToken)
        {
            // The token only keeps the work from starting if it is already cancelled; once
            // GetSystemInformation is running, cancellation does not interrupt it, and awaiting
            // rethrows any exception it raises.
            return await Task.Run(GetSystemInformation, cancellationToken);
        }

        public async Task<ClientSystemInformation> GetWinUpdatesInformationAsync(CancellationToken cancellationToken)
        {
            return await Task.Run(GetWinUpdatesInformation, cancellationToken);
        }

        private ClientSystemInformation GetSystemInformation()
        {
            var osInfo = SystemInformationHelper.GetOsInfo();
            var coreModulesStartupDuration =
                SystemInformationHelper.GetActionDuration("Sidexis3G.CoreModulesStartup");
            var extensionModulesStartupDuration =
                SystemInformationHelper.GetActionDuration("Sidexis3G.ExtensionsModulesStartup");
            var sidexisApiExtensionsStartupDuration =
                SystemInformationHelper.GetActionDuration("Sidexis3G.ApiExtensionsStartup");

            // The durations are nullable, so the lifted + yields null if any single one is null:
            // values of 2, 3 and null give null rather than 5.
            var modulesTotalStartupDuration = coreModulesStartupDuration + extensionModulesStartupDuration + sidexisApiExtensionsStartupDuration;
            var mainWindowStartupDuration =
                SystemInformationHelper.GetActionDuration("Sidexis3G.MainWindowStartup");

            // These two durations serve only to detect whether either planning extension recorded
            // a startup; their values are never stored.
            var sidexisV4ExtensionsDuration =
                SystemInformationHelper.GetActionDuration(
                    "Evvovik.Api.Planing.V4.Extension");
            var sidexisV5ExtensionsDuration =
                SystemInformationHelper.GetActionDuration(
                    "Evvovik.Api.Planing.V5.Extension");


            // A null value in osInfo becomes a null string through ?. rather than throwing.
            var systemInformation = new ClientSystemInformation()
            {
                MachineName = SystemInformationHelper.GetMachineName(),
                OsVersion = osInfo[SystemInformationHelper.OsVersionKey]?.ToString(),
                Language = osInfo[SystemInformationHelper.LanguageKey]?.ToString(),
                Calendar = osInfo[SystemInformationHelper.CalendarKey]?.ToString(),
                NumberFormat = osInfo[SystemInformationHelper.NumberFormatKey]?.ToString(),

                CoreModulesStartupTime = coreModulesStartupDuration,
                ExtensionModulesStartupTime = extensionModulesStartupDuration,
                ApiExtensionsStartupTime = sidexisApiExtensionsStartupDuration,
                ModulesTotalStartupTime = modulesTotalStartupDuration,
                MainWindowStartupTime = mainWindowStartupDuration,

                IsNorvalinSuiteLoaded = sidexisV4ExtensionsDuration.HasValue || sidexisV5ExtensionsDuration.HasValue
            };

            return systemInformation;
        }

        private ClientSystemInformation GetWinUpdatesInformation()
        {
            var lastUpdateInfo = SystemInformationHelper.GetLastWinUpdateInfo();
            // Only OsLastUpdate is set here; all other properties keep their defaults.
            var systemInformation = new ClientSystemInformation()
            {
                OsLastUpdate = lastUpdateInfo
            };

            return systemInformation;
        }


    }
}
