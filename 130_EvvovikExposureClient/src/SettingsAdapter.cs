/*
 * Holds the intraoral exposure settings (countdown length, sensor guidance and sensor holder
 * system) in static state shared by every instance, guarded by one reader-writer lock. The first
 * constructed instance loads them from the viewset data service. RegisterConfigurationSettings
 * then adds a settings page whose save callback writes them back. The internal Set methods change
 * values through private setters, which mark the page modified and raise StaticPropertyChanged
 * after the lock is released. AppliedExposureCountdownInSeconds and the save step fall back to the
 * last valid countdown whenever the edited one is empty or out of range.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;

using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts.Viewsets;

using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;

using VelnoLin.Tools;
using Evvovik.Exposure.Client.Viewsets.Configuration;

using Evvovik.Exposure.Resources.Properties;

using IContent = VelnoLin.Shell.Contracts.Settings.IContent;
using ISection = VelnoLin.Shell.Contracts.Settings.ISection;

namespace Evvovik.Exposure.Client
{
   public sealed class SettingsAdapter
   {
      /// <summary>
      /// Guards the countdown, guidance, holder system, page and initialization fields below. It is
      /// non-recursive by default, so no code may take it again while holding it, and events are
      /// raised only after it is released.
      /// </summary>
      private static readonly ReaderWriterLockSlim _staticLock = new ReaderWriterLockSlim();
      private static bool _isInitialized;
      private static bool _isDentalChartFdi = true;

      /// <summary>
      /// Cuts each resource text to its maximum length. A 300-character name text keeps its first
      /// 250 characters, and shorter texts are kept whole.
      /// </summary>
      private static readonly string _templateGhostTextName = Evvovik.Exposure.Resources.Properties.Resources.ViewsetTemplateEditorGhostTextName.Substring(0, Math.Min(Evvovik.Exposure.Resources.Properties.Resources.ViewsetTemplateEditorGhostTextName.Length, MaximumLengthName));
      private static readonly string _templateGhostTextDescription = Evvovik.Exposure.Resources.Properties.Resources.ViewsetTemplateEditorGhostTextDescription.Substring(0, Math.Min(Evvovik.Exposure.Resources.Properties.Resources.ViewsetTemplateEditorGhostTextDescription.Length, MaximumLengthDescription));
      private static readonly string _exposureGhostTextIndication = Evvovik.Exposure.Resources.Properties.Resources.ExposureGhostTextIndication.Substring(0, Math.Min(Evvovik.Exposure.Resources.Properties.Resources.ExposureGhostTextIndication.Length, MaximumLengthIndication));

      /// <summary>
      /// Loaded once when the type is initialized. Each icon is null when its file is absent from
      /// the Resources folder.
      /// </summary>
      private static readonly System.Windows.Media.ImageSource _sensorIconHorizontalLeft = TryGetImage("SensorOrientation_hl.png");
      private static readonly System.Windows.Media.ImageSource _sensorIconHorizontalRight = TryGetImage("SensorOrientation_hr.png");
      private static readonly System.Windows.Media.ImageSource _sensorIconVerticalBottom = TryGetImage("SensorOrientation_vb.png");
      private static readonly System.Windows.Media.ImageSource _sensorIconVerticalTop = TryGetImage("SensorOrientation_vt.png");

      /// <summary>
      /// Settings page created once by RegisterConfigurationSettings. While it is null, the setters
      /// change values without marking anything modified.
      /// </summary>
      private static Content _configContent;
      private static int? _exposureCountdownInSeconds = 5;
      /// <summary>
      /// Static initializers run in textual order, so this line must stay below the countdown
      /// field. Moved above it, Value would read a null and throw.
      /// </summary>
      private static int _lastValidExposureCountdownInSeconds = _exposureCountdownInSeconds.Value;
      private static bool _showSensorGuidance = true;
      private static SensorHolderSystem _sensorHolderSystem = SensorHolderSystem.NumTec;

      private readonly ISettingsManager _settingsManager;
      private readonly IViewsetDataService _viewsetDataService;
      private readonly Func<ViewsetConfigViewModel> _viewModelFunc;

      /// <summary>
      /// Every instance shares the static settings, so only the first constructor call reads the
      /// stored configuration.
      /// </summary>
      public SettingsAdapter(ISettingsManager settingsManager, IViewsetDataService viewsetDataService, Func<ViewsetConfigViewModel> viewModelFunc)
      {
         _settingsManager = settingsManager;
         _viewsetDataService = viewsetDataService;
         _viewModelFunc = viewModelFunc;

         Init();
      }

      public static bool IsDentalChartFdi
      {
         get
         {
            return _isDentalChartFdi;
         }
         internal set
         {
            _isDentalChartFdi = value;
         }
      }

      public static int OrderHintSettings
      {
         get
         {
            return 30;
         }
      }

      public static int OrderHintTools
      {
         get
         {
            return 99;
         }
      }

      public static string ConfigurationSettingsCategory
      {
         get
         {
            return "ViewsetCategory";
         }
      }

      public static int MaximumLengthName
      {
         get
         {
            return 250;
         }
      }

      public static int MaximumLengthDescription
      {
         get
         {
            return 2000;
         }
      }

      public static int MaximumLengthIndication
      {
         get
         {
            return 2000;
         }
      }

      public static string XRay2DType
      {
         get
         {
            return "XRay2D.Intraoral";
         }
      }

      public static string TemplateType
      {
         get
         {
            // Yields "Viewset.XRay2D.Intraoral." with a trailing dot, ready for a template name to
            // be appended.
            return string.Format(CultureInfo.InvariantCulture, "Viewset.{0}.", XRay2DType);
         }
      }

      public static string TemplateNameFormat
      {
         get
         {
            return "Template{0}";
         }
      }

      public static string TemplateIdFormat
      {
         get
         {
            // With 3 formatted in, the result is "Viewset.XRay2D.Intraoral.Template3".
            return TemplateType + TemplateNameFormat;
         }
      }

      public static string TemplateGhostTextName
      {
         get
         {
            return _templateGhostTextName;
         }
      }

      public static string TemplateGhostTextDescription
      {
         get
         {
            return _templateGhostTextDescription;
         }
      }

      public static string ExposureGhostTextIndication
      {
         get
         {
            return _exposureGhostTextIndication;
         }
      }

      public static System.Windows.Media.ImageSource SensorIconHorizontalLeft
      {
         get
         {
            return _sensorIconHorizontalLeft;
         }
      }

      public static System.Windows.Media.ImageSource SensorIconHorizontalRight
      {
         get
         {
            return _sensorIconHorizontalRight;
         }
      }

      public static System.Windows.Media.ImageSource SensorIconVerticalBottom
      {
         get
         {
            return _sensorIconVerticalBottom;
         }
      }

      public static System.Windows.Media.ImageSource SensorIconVerticalTop
      {
         get
         {
            return _sensorIconVerticalTop;
         }
      }

      public static int MinimumExposureCountdownInSeconds
      {
         get
         {
            return 1;
         }
      }

      public static int MaximumExposureCountdownInSeconds
      {
         get
         {
            return 999;
         }
      }

      public static int? ExposureCountdownInSeconds
      {
         get
         {
            _staticLock.EnterReadLock();
            try
            {
               return _exposureCountdownInSeconds;
            }
            finally
            {
               _staticLock.ExitReadLock();
            }
         }
         // Private, so changes come through SetExposureCountdownInSeconds. A null or out-of-range
         // value is stored as is, letting the view hold an unfinished entry until save replaces
         // it.
         private set
         {
            _staticLock.EnterWriteLock();
            try
            {
               // Returning here leaves through finally and skips the notification, so an unchanged
               // value raises no event and does not mark the page modified.
               if (value == _exposureCountdownInSeconds)
                  return;

               _exposureCountdownInSeconds = value;

               if (_configContent != null)
                  _configContent.IsModified = true;
            }
            finally
            {
               _staticLock.ExitWriteLock();
            }

            // Raised outside the lock so handlers can read the getters without re-entering the
            // lock they would otherwise still hold.
            RaiseStaticPropertyChanged(nameof(ExposureCountdownInSeconds));
         }
      }

      public static bool ShowSensorGuidance
      {
         get
         {
            _staticLock.EnterReadLock();
            try
            {
               return _showSensorGuidance;
            }
            finally
            {
               _staticLock.ExitReadLock();
            }
         }
         private set
         {
            _staticLock.EnterWriteLock();
            try
            {
               // Same pattern as the countdown setter: unchanged values return early without
               // marking the page or raising an event.
               if (value == _showSensorGuidance)
                  return;

               _showSensorGuidance = value;

               if (_configContent != null)
                  _configContent.IsModified = true;
            }
            finally
            {
               _staticLock.ExitWriteLock();
            }

            RaiseStaticPropertyChanged(nameof(ShowSensorGuidance));
         }
      }

      public static SensorHolderSystem SensorHolderSystem
      {
         get
         {
            _staticLock.EnterReadLock();
            try
            {
               return _sensorHolderSystem;
            }
            finally
            {
               _staticLock.ExitReadLock();
            }
         }
         private set
         {
            _staticLock.EnterWriteLock();
            try
            {
               // Same early return for an unchanged holder system.
               if (value == _sensorHolderSystem)
                  return;

               _sensorHolderSystem = value;

               if (_configContent != null)
                  _configContent.IsModified = true;
            }
            finally
            {
               _staticLock.ExitWriteLock();
            }

            RaiseStaticPropertyChanged(nameof(SensorHolderSystem));
         }
      }

      /// <summary>
      /// Value actually used for the countdown. If the edited value is null or, for example, 0,
      /// this returns the last valid value, which is 5 before anything is loaded.
      /// </summary>
      public static int AppliedExposureCountdownInSeconds
      {
         get
         {
            _staticLock.EnterReadLock();
            try
            {
               return IsExposureCountdownInSecondsValid(_exposureCountdownInSeconds)
                  ? _exposureCountdownInSeconds.Value
                  : _lastValidExposureCountdownInSeconds;
            }
            finally
            {
               _staticLock.ExitReadLock();
            }
         }
      }

      /// <summary>
      /// Looks for the file in a Resources folder next to this assembly. If the assembly location
      /// yields no folder, the path stays relative to the working directory.
      /// </summary>
      private static BitmapImage TryGetImage(string fileName)
      {
         var assemblyFolder = Path.GetDirectoryName(typeof(SettingsAdapter).Assembly.Location);
         var path = !string.IsNullOrWhiteSpace(assemblyFolder)
            ? Path.Combine(assemblyFolder, "Resources\\", fileName)
            : Path.Combine(string.Empty, "Resources\\", fileName);

         // Returns null instead of throwing when the file is missing, so a lacking icon leaves its
         // property null.
         return !File.Exists(path)
            ? null
            : new BitmapImage(new Uri(path));
      }

      public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
      /// <summary>
      /// The handler is copied first so a concurrent unsubscribe cannot null it between the check
      /// and the call. The sender is null because the properties are static.
      /// </summary>
      private static void RaiseStaticPropertyChanged(string propertyName)
      {
         var handler = StaticPropertyChanged;
         handler?.Invoke(null, new PropertyChangedEventArgs(propertyName));
      }

      private static void SaveViewsetTemplates(IViewsetDataService viewsetDataService)
      {
         // Fetched before taking the lock so the service call does not block readers. The stored
         // templates are written back unchanged.
         var templates = viewsetDataService.GetTemplateConfiguration().Templates;

         bool isValid;
         ViewsetTemplateConfiguration configuration;

         _staticLock.EnterWriteLock();
         try
         {
            // An invalid edit is discarded here: the countdown reverts to the last valid value. A
            // valid one becomes the new fallback.
            isValid = IsExposureCountdownInSecondsValid(_exposureCountdownInSeconds);
            if (isValid)
               _lastValidExposureCountdownInSeconds = _exposureCountdownInSeconds.Value;
            else
               _exposureCountdownInSeconds = _lastValidExposureCountdownInSeconds;

            configuration = new ViewsetTemplateConfiguration()
            {
               Templates = templates,
               ExposureCountdownInSeconds = _exposureCountdownInSeconds.Value,
               ShowGuidanceImage = _showSensorGuidance,
               SensorHolderSystem = _sensorHolderSystem
            };
         }
         finally
         {
            _staticLock.ExitWriteLock();
         }

         // Saved outside the lock, from the snapshot built under it.
         viewsetDataService.SaveTemplateConfiguration(configuration);

         // The notification is needed only when the value was reverted, so bound views show the
         // restored number instead of the rejected entry.
         if (!isValid)
            RaiseStaticPropertyChanged(nameof(ExposureCountdownInSeconds));
      }

      public static bool IsExposureCountdownInSecondsValid(int? exposureCountdownInSeconds)
      {
         // True only for a value from 1 to 999 inclusive. For example, null, 0 and 1000 are
         // rejected, while 1 and 999 pass.
         return exposureCountdownInSeconds.HasValue && MinimumExposureCountdownInSeconds <= exposureCountdownInSeconds.Value && exposureCountdownInSeconds.Value <= MaximumExposureCountdownInSeconds;
      }

      /// <summary>
      /// Double-checked initialization. A cheap read-locked check skips the service call once
      /// loaded, and the write-locked recheck stops two racing constructors from both applying the
      /// configuration.
      /// </summary>
      private void Init()
      {
         _staticLock.EnterReadLock();
         try
         {
            if (_isInitialized)
            {
               return;
            }
         }
         finally
         {
            _staticLock.ExitReadLock();
         }

         // Loaded without holding the lock. If this call throws, the flag stays false and a later
         // construction tries again.
         var configuration = _viewsetDataService.GetTemplateConfiguration();

         _staticLock.EnterWriteLock();
         try
         {
            if (_isInitialized)
            {
               return;
            }

            _sensorHolderSystem = configuration.SensorHolderSystem;
            // Clamps the stored value into range. A stored 0 becomes 1, 1500 becomes 999, and 30
            // stays 30.
            _exposureCountdownInSeconds = configuration.ExposureCountdownInSeconds < MinimumExposureCountdownInSeconds ? MinimumExposureCountdownInSeconds : configuration.ExposureCountdownInSeconds <= MaximumExposureCountdownInSeconds ? configuration.ExposureCountdownInSeconds : MaximumExposureCountdownInSeconds;
            _showSensorGuidance = configuration.ShowGuidanceImage;
            // Seeds the fallback with the loaded value, so AppliedExposureCountdownInSeconds has a
            // valid answer from the start.
            _lastValidExposureCountdownInSeconds = _exposureCountdownInSeconds.Value;
            _isInitialized = true;
         }
         catch
         {
            _isInitialized = false;

            throw;
         }
         finally
         {
            _staticLock.ExitWriteLock();
         }
      }

      /// <summary>
      /// Registers the settings page at most once, with the same read-then-write double check as
      /// Init.
      /// </summary>
      internal void RegisterConfigurationSettings()
      {
         _staticLock.EnterReadLock();
         try
         {
            if (_configContent != null)
               return;
         }
         finally
         {
            _staticLock.ExitReadLock();
         }

         var categorySection = _settingsManager.GetSection("UiWorkspaceSelect_Exposure");
         // Without the section nothing is registered and _configContent stays null, so a later
         // call can retry.
         if (categorySection == null)
            return;

         Content configContent;

         _staticLock.EnterWriteLock();
         try
         {
            if (_configContent != null)
               return;

            // The first callback builds a new view around a view model from the injected factory.
            // The second saves only when the page reports changes.
            _configContent = new Content(
               () => new ViewsetConfigView(_viewModelFunc()),
               settings =>
               {
                  if (settings.IsModified)
                     SaveViewsetTemplates(_viewsetDataService);
               },
               settings =>
               {
                  // This callback raises notifications for all three properties when the page was
                  // modified, so bound views re-read the static values.
                  if (!settings.IsModified)
                     return;

                  RaiseStaticPropertyChanged(nameof(ExposureCountdownInSeconds));
                  RaiseStaticPropertyChanged(nameof(ShowSensorGuidance));
                  RaiseStaticPropertyChanged(nameof(SensorHolderSystem));
               },
               null);

            // Copied to a local so AddCategory can be called after the lock is released, outside
            // any lock the settings manager might take.
            configContent = _configContent;
         }
         catch
         {
            _configContent = null;

            throw;
         }
         finally
         {
            _staticLock.ExitWriteLock();
         }

         categorySection.AddCategory(ConfigurationSettingsCategory, Evvovik.Exposure.Resources.Properties.Resources.Viewset_TemplatesTitle, OrderHintSettings, null, configContent, null, false);
      }

      internal int? SetExposureCountdownInSeconds(int? seconds)
      {
         // Goes through the private setter, so the page is marked modified and listeners are
         // notified when the value differs.
         ExposureCountdownInSeconds = seconds;

         // Returns the value now held, read back under the read lock. The view receives exactly
         // what was stored, null included.
         return ExposureCountdownInSeconds;
      }

      internal bool SetShowSensorGuidance(bool showSensorGuidance)
      {
         // Same pattern: assign through the notifying setter, then return the stored value.
         ShowSensorGuidance = showSensorGuidance;

         return ShowSensorGuidance;
      }

      internal SensorHolderSystem SetSensorHolderSystem(SensorHolderSystem sensorHolderSystem)
      {
         // Same pattern for the holder system.
         SensorHolderSystem = sensorHolderSystem;

         return SensorHolderSystem;
      }
   }
}
