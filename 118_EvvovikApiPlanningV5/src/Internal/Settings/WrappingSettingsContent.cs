/*
 * Presents a settings category configuration as settings content. The configuration's view factory
 * builds the view and receives this instance, so the view can report its state through UpdateState
 * and reach the settings gateway. Save and Reset pass the view to the configuration and then mark
 * the content unmodified and valid. The status setters all throw, so state changes only through
 * UpdateState.
 */
using System;
using System.ComponentModel;
using System.Windows;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Resources.Properties;
using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Runtime.Settings;

namespace Evvovik.Api.Planning.V5.Internal.Settings
{
    /// <summary>
    /// Wrapper around a settings category view factory, exposing the created view as settings content.
    /// </summary>
    internal class WrappingSettingsContent : IContent, INotifyPropertyChanged, ISettingsHostStub
    {
        private readonly SettingsCategoryConfiguration _settingsCategoryConfiguration;
        private readonly Lazy<UIElement> _view;
        private bool _isModified;
        /// <summary>
        /// Starts false, so the content reports itself invalid, with an error message, until
        /// UpdateState, Save or Reset runs.
        /// </summary>
        private bool _isValid;

        public event PropertyChangedEventHandler PropertyChanged;

        public WrappingSettingsContent(SettingsCategoryConfiguration settingsCategoryConfiguration,
                                       ISettingsService settingsService)
        {
            _settingsCategoryConfiguration = settingsCategoryConfiguration;
            SettingsGateway = settingsService;
            // The factory runs only when View, Save or Reset first needs the view. After that the
            // same view is reused for the lifetime of this object.
            _view = new Lazy<UIElement>(() => settingsCategoryConfiguration.ViewFactory(this));
        }

        public object View
        {
            get { return _view.Value; }
        }

        public bool IsModified
        {
            get { return _isModified; }
            set { throw new InvalidOperationException("Setting IsModified is not allowed."); }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set { throw new InvalidOperationException("Setting IsValid is not allowed."); }
        }

        public string ValidationError
        {
            // Returns the resource message only while the content is invalid, and null once it is
            // valid.
            get { return !_isValid ? BasicResources.ConfigurationNotValid : null; }
            set { throw new InvalidOperationException("Setting ValidationError is not allowed."); }
        }

        public bool IsRestartRequired
        {
            get { return false; }
            set { throw new InvalidOperationException("Setting IsRestartRequired is not allowed."); }
        }

        public ISettingsGateway SettingsGateway { get; }

        public void Save()
        {
            _settingsCategoryConfiguration.GetSettingsForStorage(_view.Value);
            UpdateState(false, true);
        }

        public void Reset()
        {
            _settingsCategoryConfiguration.OnSettingsLoaded(_view.Value);
            UpdateState(false, true);
        }

        public void Close()
        {
        }

        /// <summary>
        /// Each notification is raised after its field is set, so a handler reading the property
        /// sees the new value.
        /// </summary>
        public void UpdateState(bool isModified, bool isValid)
        {
            _isModified = isModified;
            RaisePropertyChanged(nameof(IsModified));
            _isValid = isValid;
            RaisePropertyChanged(nameof(IsValid));
        }


        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
                return;

            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
