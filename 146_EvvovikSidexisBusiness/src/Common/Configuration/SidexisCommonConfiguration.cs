using System;
using System.Configuration;
using System.Globalization;

namespace Evvovik.Sidexis.Business.Common.Configuration
{
  using System.Collections.Specialized;

  /// <summary>
  /// This class exposes the common Sidexis configuration values.
  /// </summary>
  public abstract class SidexisCommonConfiguration
  {
    /// <summary>
    /// Every value is read once in the static constructor, so changes to the configuration file
    /// take effect only after a restart.
    /// </summary>
    private static readonly bool _checkVideoCard;
    private static readonly bool _showPotiSlider;
    private static readonly TimeSpan _appCloseWatchdogTimeout;
    private static readonly long _minimumPDataSizeOnAcquisitionInByte;
    private static readonly long _minimumPDataSizeForWatchdogInMB;
    private static readonly long _maximumItemsPerImportProcess;
    private static readonly long _minimumItemsForVolumeImportProcess;
    private static readonly double _clickZoomStep;
    private static readonly double _visualIOMediaFrameInitSizePercent;

    /// <summary>
    /// Initializes static members of the <see cref="SidexisCommonConfiguration"/> class.
    /// </summary>
    static SidexisCommonConfiguration()
    {
      // If the section is missing, the cast yields null and the extension calls below receive a
      // null collection. An exception thrown here surfaces as a TypeInitializationException on
      // first access to any member.
      var commonConfig = (NameValueCollection)ConfigurationManager.GetSection("SidexisCommonConfiguration");

      _checkVideoCard = commonConfig.GetConfigurationValue("CheckVideoCard", true);

      _showPotiSlider = commonConfig.GetConfigurationValue("ShowPotiSlider", false);

      _appCloseWatchdogTimeout = commonConfig.GetConfigurationValue("AppCloseWatchdogTimeout", TimeSpan.FromSeconds(25));

      // The default of 1073741824 bytes is 1024 * 1024 * 1024, which is 1 GiB.
      _minimumPDataSizeOnAcquisitionInByte = commonConfig.GetConfigurationValue("MinimumPDataSizeOnAcquisitionInByte", 1073741824);

      // This setting is in megabytes, not bytes. The default of 10240 MB is 10 GiB.
      _minimumPDataSizeForWatchdogInMB = commonConfig.GetConfigurationValue("MinimumPDataSizeForWatchdogInMB", 10240);

      _maximumItemsPerImportProcess = commonConfig.GetConfigurationValue("MaximumItemsPerImportProcess", 30);

      _minimumItemsForVolumeImportProcess = commonConfig.GetConfigurationValue("MinimumItemsForVolumeImportProcess", 50);

      // The doubles are read through ReadDouble instead of GetConfigurationValue. The default here
      // is 10, and the fallback for the next key is 1.0.
      _clickZoomStep = ReadDouble("ClickZoomStep", 10, ref commonConfig);

      _visualIOMediaFrameInitSizePercent = ReadDouble("VisualIOMediaFrameInitSizePercent", 1.0, ref commonConfig);
    }

    /// <summary>
    /// Gets the maximum number of items per import process.
    /// </summary>
    /// <value>
    /// The maximum number of items per import process.
    /// </value>
    public static long MaximumItemsPerImportProcess
    {
      get
      {
        return _maximumItemsPerImportProcess;
      }
    }

    /// <summary>
    /// Gets the minimum number of items for a volume import process.
    /// </summary>
    /// <value>
    /// The minimum number of items for a volume import process.
    /// </value>
    public static long MinimumItemsForVolumeImportProcess
    {
      get
      {
        return _minimumItemsForVolumeImportProcess;
      }
    }

    /// <summary>
    /// Gets a value indicating whether to [check video card].
    /// </summary>
    /// <value>
    /// <c>true</c> if [check video card]; otherwise, <c>false</c>.
    /// </value>
    public static bool CheckVideoCard
    {
      get
      {
        return _checkVideoCard;
      }
    }

    /// <summary>
    /// Gets a value indicating whether to [show poti slider].
    /// </summary>
    /// <value>
    /// <c>true</c> if [show poti slider]; otherwise, <c>false</c>.
    /// </value>
    public static bool ShowPotiSlider
    {
      get
      {
        return _showPotiSlider;
      }
    }

    /// <summary>
    /// Gets the time out of the application close watchdog.
    /// </summary>
    /// <value>
    /// The time out of the application close watchdog.
    /// </value>
    public static TimeSpan AppCloseWatchdogTimeout
    {
      get
      {
        return _appCloseWatchdogTimeout;
      }
    }

    /// <summary>
    /// Gets minimum number of bytes free on PData when acquiring directly from small sensor / camera
    /// </summary>
    /// <value>minimum number of bytes free on PData</value>
    public static long MinimumPDataSizeOnAcquisitionInByte
    {
      get
      {
        return _minimumPDataSizeOnAcquisitionInByte;
      }
    }

    /// <summary>
    /// Gets minimum size of PData in MB when the watchdog should be started.
    /// </summary>
    /// <value>minimum size of PData in MB for watchdog</value>
    public static long MinimumPDataSizeForWatchdogInMB
    {
      get
      {
        return _minimumPDataSizeForWatchdogInMB;
      }
    }

    /// <summary>
    /// Gets the step for one click zoom.
    /// </summary>
    /// <value>
    /// The step for one click zoom.
    /// </value>
    public static double ClickZoomStep
    {
      get
      {
        return _clickZoomStep;
      }
    }

    /// <summary>
    /// Gets the initial visual io media frame size.
    /// </summary>
    /// <value>
    /// The initial visual io media frame size.
    /// </value>
    public static double VisualIOMediaFrameInitSizePercent
    {
      get
      {
        return _visualIOMediaFrameInitSizePercent;
      }
    }

    /// <summary>
    /// Reads the double. Currently necessary, because value cant be null on single values
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="commonConfig">The common configuration.</param>
    /// <param name="defaultValue">If no value is given by config, defaultValue will be returned.</param>
    /// <returns>
    /// the property value or the default value
    /// </returns>
    private static double ReadDouble(string key, double defaultValue, ref NameValueCollection commonConfig)
    {
      // GetValues returns null for a key that is absent, and only the first value is used when the
      // key repeats.
      var value = commonConfig != null ? commonConfig.GetValues(key) : null;
      double result = defaultValue;


      if (value != null && value.Length > 0)
      {
        // The invariant culture makes a dot the decimal separator whatever the workstation locale,
        // so "1.5" parses as 1.5. Text that does not parse throws FormatException out of the
        // static constructor.
        result = double.Parse(value[0], NumberStyles.Any, CultureInfo.InvariantCulture);
      }

      return result;
    }
  }
}
