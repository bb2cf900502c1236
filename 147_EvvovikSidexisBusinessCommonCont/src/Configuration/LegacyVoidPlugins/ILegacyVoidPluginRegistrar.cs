/*
 * Contract reporting whether Wls is installed and taking plugin guids to register.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.LegacyVoidPlugins
{
    using System;

    public interface ILegacyVoidPluginRegistrar
    {
        bool IsWlsInstalled();

        void AddPluginGuid(Guid guid);
    }
}
