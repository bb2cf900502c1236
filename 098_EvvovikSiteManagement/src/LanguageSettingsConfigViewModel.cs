using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.SiteManagement
{
    /// <summary>
    /// A view model for the LanguageSettingsConfig screen
    /// </summary>
    public sealed class LanguageSettingsConfigViewModel : NotifyPropertyChangedBase
    {
        private readonly LanguageSettingsConfigModel _model;
        private string _globalInfoString;

        public LanguageSettingsConfigViewModel(LanguageSettingsConfigModel languageSettingsConfigModel)
        {
            _model = languageSettingsConfigModel;
            _globalInfoString = string.Empty;
            // If the system culture is not supported, the current selection is kept; the setter
            // then sees an equal value and changes nothing.
            AdoptSystemCultureCommand = new OwsUICommand(o => { SelectedUserLanguage = SidexisLocalization.GetSupportedCulture(SidexisLocalization.InitialUICulture) ?? SelectedUserLanguage; }, o => true);
        }

        /// <summary>
        /// Returns a command for adopting the system culture.
        /// </summary>
        public IOwsUICommand AdoptSystemCultureCommand { get; }

        /// <summary>
        /// Gets the list of available <see cref="CultureInfo" />s.
        /// </summary>
        public IReadOnlyList<CultureInfo> AvailableCultures
        {
            get
            {
                var cultures = SidexisLocalization.AvailableCultures;
                // With no available cultures, the list falls back to the current UI culture alone,
                // so a selection still exists.
                if (cultures == null)
                {
                    cultures = new List<CultureInfo>();
                    ((List<CultureInfo>)cultures).Add(CultureInfo.CurrentUICulture);
                }

                return cultures;
            }
        }

        /// <summary>
        /// Gets or sets the global state of the language settings.
        /// </summary>
        public string GlobalInfoString
        {
            get { return _globalInfoString;}
            set {CompareSetRaiseProperty(ref _globalInfoString, value, () => GlobalInfoString);}
        }

        /// <summary>
        /// Gets or sets the selected <see cref="CultureInfo" />.
        /// </summary>
        public CultureInfo SelectedUserLanguage
        {
            // Null when no model was given, which the binding shows as no selection.
            get { return _model?.SelectedUserLanguage; }
            set
            {
                // Null or an unchanged culture returns early, so rebinding the same item never
                // marks the settings modified or needing a restart.
                if (value == null || value.Equals(_model?.SelectedUserLanguage)) return;
                _model.SelectedUserLanguage = value;
                // Any real language change flags both modified and restart required; the language
                // itself is stored only when the framework calls Save.
                _model.Content.IsModified = true;
                _model.Content.IsRestartRequired = true;
                RaisePropertyChanged(nameof(SelectedUserLanguage));
            }
        }
    }
}
