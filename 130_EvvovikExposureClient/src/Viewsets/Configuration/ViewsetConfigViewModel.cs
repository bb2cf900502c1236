using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools;

namespace Evvovik.Exposure.Client.Viewsets.Configuration
{
    /// <summary>
    /// The settings page of the viewset exposure: the exposure countdown, whether the sensor
    /// guidance image is shown and the sensor holder system in use. Values are written to the
    /// settings adapter at once (which marks the page modified); the page shows what the adapter
    /// holds, also after the adapter reset the values.
    /// </summary>
    public sealed class ViewsetConfigViewModel : ViewModelBase
    {
        private readonly SettingsAdapter _settingsAdapter;

        public ViewsetConfigViewModel(SettingsAdapter settingsAdapter)
        {
            _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException(nameof(settingsAdapter));
            SettingsAdapter.StaticPropertyChanged += HandleSettingsChanged;
        }

        public int MinimumExposureCountdownInSeconds => SettingsAdapter.MinimumExposureCountdownInSeconds;

        public int MaximumExposureCountdownInSeconds => SettingsAdapter.MaximumExposureCountdownInSeconds;

        /// <summary>
        /// The countdown before each exposure of a viewset; a value outside the allowed range is
        /// kept for editing but not saved (see <see cref="IsExposureCountdownInSecondsValid"/>).
        /// </summary>
        public int? ExposureCountdownInSeconds
        {
            get => SettingsAdapter.ExposureCountdownInSeconds;
            set => _settingsAdapter.SetExposureCountdownInSeconds(value);
        }

        public bool IsExposureCountdownInSecondsValid => SettingsAdapter.IsExposureCountdownInSecondsValid(ExposureCountdownInSeconds);

        public bool ShowSensorGuidance
        {
            get => SettingsAdapter.ShowSensorGuidance;
            set => _settingsAdapter.SetShowSensorGuidance(value);
        }

        /// <summary>The sensor holder systems to choose from.</summary>
        public IReadOnlyList<SensorHolderSystem> SensorHolderSystems { get; } =
            Enum.GetValues(typeof(SensorHolderSystem)).Cast<SensorHolderSystem>().ToList();

        public SensorHolderSystem SensorHolderSystem
        {
            get => SettingsAdapter.SensorHolderSystem;
            set => _settingsAdapter.SetSensorHolderSystem(value);
        }

        protected override void Dispose(bool isDisposing)
        {
            SettingsAdapter.StaticPropertyChanged -= HandleSettingsChanged;
            base.Dispose(isDisposing);
        }

        private void HandleSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
            if (e.PropertyName == nameof(ExposureCountdownInSeconds))
            {
                RaisePropertyChanged(nameof(IsExposureCountdownInSecondsValid));
            }
        }
    }
}
