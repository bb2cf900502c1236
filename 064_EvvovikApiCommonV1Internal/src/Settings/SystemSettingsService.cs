using System;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.Settings
{
    /// <summary>
    /// The first API version's system settings service: the second version's, building the first version's settings.
    /// </summary>
    internal class SystemSettingsService : V2.Internal.Settings.SystemSettingsService, ISystemSettingsService
    {
        public SystemSettingsService(Func<ISystemSettings> createSettings)
            : base(createSettings)
        {
        }
    }
}
