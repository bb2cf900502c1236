using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V1.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    /// <summary>
    /// The first API version's settings registrar: the second version's.
    /// </summary>
    internal class SettingsRegistrar : V2.Internal.Settings.SettingsRegistrar, ISettingsRegistrar
    {
        public SettingsRegistrar(ISettingsManager settingsManager, ISettingsExplorerController settingsExplorerController)
            : base(settingsManager, settingsExplorerController)
        {
        }
    }
}
