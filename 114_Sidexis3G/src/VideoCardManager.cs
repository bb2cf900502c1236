/*
 * Checks on a thread-pool task whether the machine's graphics hardware is good enough, writes the
 * result into the station-specific presentation configuration, and then publishes it as a
 * video-card-capability event. The check first rejects any WPF render tier below 2. It then reads
 * a minimum adapter RAM from the application settings, defaulting to 512 MB, and passes if at
 * least one reported card has that much. Every outcome, including a caught exception, is logged as
 * a single text block built in a StringBuilder. The configuration store is started before the
 * event is published.
 */
using System;
using System.Configuration;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Configuration.PresentationConfiguration;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Sidexis3G {
  class VideoCardManager {
    private readonly VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration _owsCategorizedConfiguration;
    private readonly VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator _owsEventAggregator;
    private readonly VelnoLin.Fundamentals.Logging.Contracts.ILogger _logger;

    internal VideoCardManager(
      VelnoLin.Fundamentals.Logging.Contracts.ILoggerService loggerService,
      VelnoLin.Business.Model.Contracts.Configuration.IOwsCategorizedConfiguration owsCategorizedConfiguration,
      VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator owsEventAggregator) {
      this._logger = loggerService.GetLogger(this.GetType());
      this._owsCategorizedConfiguration = owsCategorizedConfiguration;
      this._owsEventAggregator = owsEventAggregator;
    }

    [NotNull]
    internal Task HandleGraphicCapabilitiesCheckAsync() {
      // Any exception that escapes DoHandleGraphicCapabilities faults the returned task instead of
      // being thrown to the caller.
      return Task.Run(() => this.DoHandleGraphicCapabilities());
    }

    private void DoHandleGraphicCapabilities() {
      var isGraphicsCardSufficient = this.IsGraphicsCardSufficient();
      this.StoreStationSpecificConfiguration(isGraphicsCardSufficient);
      this._owsEventAggregator.GetEvent<VelnoLin.Tools.Extensions.Events.VideoCardCapabilityCheckedEvent>().Publish(new VelnoLin.Tools.Extensions.Events.VideoCard.VideoCardCapabilityCheckedEventArgs(isGraphicsCardSufficient));
    }

    private void StoreStationSpecificConfiguration(bool isGraphicsCardSufficient) {
      this._logger.Debug("Starting - LoadStationSpecificConfigurationFor<SidexisPresentationConfiguration>");
      SidexisPresentationConfiguration sidexisPresentationConfiguration = this._owsCategorizedConfiguration.LoadStationSpecificConfigurationFor<VelnoLin.Business.MediaManagement.Contracts.Configuration.PresentationConfiguration.SidexisPresentationConfiguration>();
      this._logger.Debug("Successfully done - LoadStationSpecificConfigurationFor<SidexisPresentationConfiguration>");

      this._logger.Debug("Starting - StoreStationSpecificConfigurationAsync<SidexisPresentationConfiguration>");
      sidexisPresentationConfiguration.IsGraphicsCardSufficent = isGraphicsCardSufficient;
      // The store task is not awaited, so the next log line only marks that the store was started.
      // Passing default supplies the default cancellation token.
      this._owsCategorizedConfiguration.StoreStationSpecificConfigurationAsync(sidexisPresentationConfiguration, default);
      this._logger.Debug("Successfully done - StoreStationSpecificConfigurationAsync<SidexisPresentationConfiguration>");
    }
    
    private bool IsGraphicsCardSufficient() {
      bool isGraphicsCardSufficient;
      var statusList = new StringBuilder();
      statusList.AppendLine("Checking Graphic cards capabilities:");
      // RenderCapability.Tier keeps the rendering tier in its high word, so shifting right by 16
      // yields 0, 1 or 2, where 2 means full hardware acceleration.
      var wpfRenderTier = (RenderCapability.Tier >> 16);
      // Tier 0 or 1 returns false at once, without reading the RAM setting or listing any cards.
      if (wpfRenderTier < 2) {
        statusList.AppendLine("_______________________________________________________________________________");
        statusList.AppendLine($"[ERROR] {VelnoLin.Resources.Properties.BasicResources.InsufficientGraphicCardErrorMessage}, WPF Rendering Tier = {wpfRenderTier}");
        statusList.AppendLine("_______________________________________________________________________________");
        this._logger.Info(statusList.ToString());
        return false;
      }

      // If the setting is missing, empty or not a number, the minimum falls back to 512 MB. For
      // example, "abc" gives 512, while "1024" gives 1024.
      string ramDACMinimumMbStringValue = ConfigurationManager.AppSettings["RamDACMinimumMB"];
      long ramDACMinimumMB;
      if (ramDACMinimumMbStringValue.IsNotNullOrEmpty()) {
        if (!long.TryParse(ramDACMinimumMbStringValue, out ramDACMinimumMB)) {
          ramDACMinimumMB = 512;
        }
      }
      else {
        ramDACMinimumMB = 512;
      }

      // With the default of 512 MB this is 512 * 1024 * 1024 = 536,870,912 bytes, computed in
      // long.
      var minimumRequestedRamAmountInBytes = ramDACMinimumMB * 1024 * 1024;
      try {
        statusList.AppendLine("_______________________________________________________________________________");
        // By default, we assume that the graphics card is NOT sufficient.
        isGraphicsCardSufficient = false;
        statusList.AppendLine($"Hardware supported Texture Size: {RenderCapability.MaxHardwareTextureSize}");

        // Every card's names are logged, even after a sufficient card has been found.
        foreach (var availableCard in GraphicCardInfoProvider.AllGraphicCardInfos) {
          foreach (var availableCardName in availableCard.GetAllAvailable()) {
            statusList.AppendLine(availableCardName);
          }

          // Once one card passes, later cards are listed but not tested, so a single sufficient
          // card is enough.
          if (isGraphicsCardSufficient)
            continue;

          // AdapterRAM is parsed as text. A value that cannot be parsed marks only that card as
          // insufficient, and the loop moves on to the next card.
          if (long.TryParse(availableCard.AdapterRAM, out long availableMemoryInBytes)) {
            // Integer division truncates: 268,435,456 bytes gives 256 MB, which is below the
            // default 512 and leads to the error line.
            var gpuRam = availableMemoryInBytes / 1024 / 1024;
            statusList.AppendLine($"Found Graphic system with {availableMemoryInBytes / 1024 / 1024}MB RAM, minimum requirement is {minimumRequestedRamAmountInBytes / 1024 / 1024}MB.");
            // Greater or equal, so a card with exactly the minimum, such as 512 MB against 512 MB,
            // passes.
            if (availableMemoryInBytes >= minimumRequestedRamAmountInBytes) {
              isGraphicsCardSufficient = true;
              statusList.AppendLine($"Found a suitable graphics card: {availableCard.Name}");
            }
            else {
              statusList.AppendLine($"[ERROR] This graphics card: {availableCard.Name} does not meet the minimum requirement of {minimumRequestedRamAmountInBytes / 1024 / 1024} MB dedicated memory. Found only {gpuRam} MB.");
            }
          }
          else {
            statusList.AppendLine($"[ERROR] Failed to detect available memory size for {availableCard.Name}, assuming it is insufficient.");
          }
        }

        statusList.AppendLine("_______________________________________________________________________________");
        this._logger.Info(statusList.ToString());
      }
      catch (Exception e) {
        this._logger.Error("Cannot Detect GraphicCard properties.", e);
        statusList.AppendLine("_______________________________________________________________________________");
        this._logger.Info(statusList.ToString());
        isGraphicsCardSufficient = false;
      }

      return isGraphicsCardSufficient;
    }
  }
}
