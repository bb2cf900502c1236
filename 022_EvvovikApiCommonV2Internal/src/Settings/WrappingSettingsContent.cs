/*
 * Adapts a SettingsCategoryConfiguration to the shell's IContent settings page. The same object
 * also acts as the controller that the configured view reports back to. The view is created lazily
 * by the configuration's ViewFactory, which receives this object so it can call UpdateState and
 * SaveIfModifiedAndClose. Save and Reset pass the view to the configuration's storage and load
 * callbacks, then mark the page unmodified and valid. The shell observes the state through
 * read-only properties and PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Api.Common.V2.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.Api.Common.V2.Internal.Settings
{
    internal class WrappingSettingsContent : IContent, INotifyPropertyChanged, ISettingsContentController
    {
        private readonly ISettingsExplorerController _settingsExplorerController;
        private readonly SettingsCategoryConfiguration _settingsCategoryConfiguration;
        private readonly Lazy<UIElement> _view;

        private bool _isModified;
        /// <summary>
        /// This starts false, so until the first UpdateState, Save or Reset the page reports itself
        /// invalid with the ConfigurationNotValid message.
        /// </summary>
        private bool _isValid;

        public WrappingSettingsContent(ISettingsExplorerController settingsExplorerController, SettingsCategoryConfiguration settingsCategoryConfiguration)
        {
            _settingsExplorerController = settingsExplorerController;
            _settingsCategoryConfiguration = settingsCategoryConfiguration;
            // Lazy defers creation until View, Save or Reset first needs the view, and runs
            // ViewFactory only once, so all three work on the same view instance.
            _view = new Lazy<UIElement>(() => settingsCategoryConfiguration.ViewFactory(this));
        }

        #region Implementation of IContent

        /// <inheritdoc />
        public object View => _view.Value;

        /// <inheritdoc />
        public bool IsModified
        {
            get { return _isModified; }
            // These state values change only through UpdateState. Assigning any of these
            // properties from outside throws InvalidOperationException.
            set { throw new InvalidOperationException(); }
        }

        /// <inheritdoc />
        public bool IsValid
        {
            get { return _isValid; }
            set { throw new InvalidOperationException(); }
        }

        /// <inheritdoc />
        public string ValidationError
        {
            // The text is null while valid and the ConfigurationNotValid resource otherwise, so it
            // follows the last isValid value passed to UpdateState.
            get { return _isValid ? null : BasicResources.ConfigurationNotValid; }
            set { throw new InvalidOperationException(); }
        }

        /// <inheritdoc />
        public bool IsRestartRequired
        {
            get { return false; }
            set { throw new InvalidOperationException(); }
        }

        /// <inheritdoc />
        public void Save()
        {
            _settingsCategoryConfiguration.GetSettingsForStorage(_view.Value);
            UpdateState(false, true);
        }

        /// <inheritdoc />
        public void Reset()
        {
            _settingsCategoryConfiguration.OnSettingsLoaded(_view.Value);
            UpdateState(false, true);
        }

        #endregion // Implementation of IContent

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Implementation of INotifyPropertyChanged

        #region Implementation of ISettingsContentController

        /// <inheritdoc />
        public void UpdateState(bool isModified, bool isValid)
        {
            _isModified = isModified;
            // Each flag is assigned before its own notification is raised, so a handler reading
            // IsModified or IsValid sees the new value. The two changes are announced as separate
            // events.
            RaisePropertyChanged(nameof(IsModified));
            _isValid = isValid;
            RaisePropertyChanged(nameof(IsValid));
        }

        /// <inheritdoc />
        public void SaveIfModifiedAndClose()
        {
            _settingsExplorerController.SaveIfModifiedAndClose();
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // Implementation of ISettingsContentController
    }
}
