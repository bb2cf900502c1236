/*
 * Reads the station-specific Sidexis startup configuration through the injected categorized
 * configuration, or creates and stores a default one when none can be read. The default turns
 * InitializePlanningApiV5 on, and saving goes straight through the same store. The bootstrapper
 * class registers the provider for the business layer's service role.
 */
using System;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Startup;

namespace Evvovik.Sidexis.Business.Common.Configuration.SidexisStartup
{
  public class SidexisStartupConfigurationProvider : ISidexisStartupConfigurationProvider
  {
    private readonly IOwsCategorizedConfiguration _owsConfiguration;

    public SidexisStartupConfigurationProvider(IOwsCategorizedConfiguration owsConfiguration)
    {
      _owsConfiguration = owsConfiguration;
    }

    /// <summary>
    /// Loads Sidexis startup configuration
    /// </summary>
    public SidexisStartupConfiguration LoadConfiguration()
    {
      SidexisStartupConfiguration startupConfiguration;

      try
      {
        startupConfiguration = _owsConfiguration.LoadStationSpecificConfigurationFor<SidexisStartupConfiguration>();
        // A null result means nothing is stored yet for this station, so the default is stored and
        // later loads find it.
        if (startupConfiguration == null)
        {
          startupConfiguration = CreateAndSaveDefaultConfiguration();
        }
      }
      catch (Exception)
      {
        // Any failure while loading also falls back to a stored default; an exception thrown while
        // saving that default is not caught and reaches the caller.
        startupConfiguration = CreateAndSaveDefaultConfiguration();
      }

      return startupConfiguration;
    }

    /// <summary>
    /// Saves Sidexis startup configuration
    /// </summary>
    /// <param name="configuration">Configuration</param>
    public void SaveConfiguration(SidexisStartupConfiguration configuration)
    {
      _owsConfiguration.StoreStationSpecificConfigurationFor(configuration);
    }

    private SidexisStartupConfiguration CreateAndSaveDefaultConfiguration()
    {
      // Only InitializePlanningApiV5 is set; other properties keep the values the constructor
      // gives them.
      var result = new SidexisStartupConfiguration
      {
        InitializePlanningApiV5 = true
      };
      SaveConfiguration(result);

      return result;
    }
  }

  /// <summary>
  /// In the service process (the stations register it in their start): the startup configuration, which the planning
  /// API's facade stub reads.
  /// </summary>
  [BootstrapperMapping(ApplicationLayer.Business, RestRole.Service)]
  public class SidexisStartupConfigurationBootstrapperConfiguration : OwsBootstrapperConfigurationBase
  {
    public override void ConfigureContainer(IOwsContainer container)
    {
      // As a singleton, one provider instance is shared by all consumers of the container.
      container.RegisterSingletonInstance<ISidexisStartupConfigurationProvider, SidexisStartupConfigurationProvider>();
    }
  }
}
