/*
 * Adds a Language category to the general settings section and lets the user pick the culture that
 * is stored as the user's culture. The constructor builds the section and registers a Content
 * whose delegates create the view and save the choice. Creating the view sets SelectedUserLanguage
 * to the current UI culture, and the view model can then change it. Saving writes that culture's
 * LCID through SidexisLocalization and logs the outcome. The list of cultures and the fallback
 * lookup are forwarded to SidexisLocalization.
 */
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Context;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.SiteManagement.Resources.Properties;

namespace Evvovik.Business.SiteManagement
{
    /// <summary>
    /// The implementation of the <see cref="ILanguageSettingsConfigModel" /> interface.
    /// </summary>
    public sealed class LanguageSettingsConfigModel : ILanguageSettingsConfigModel
    {
        #region fields

        private const int SECTION_ORDER_HINT = 1;

        private const int CATEGORY_ORDER_HINT = 5;

        private const string SETTINGS_ICON_URI = "pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/IconSettings.png";

        private const string SETTINGS_SECTION = "UiWorkspaceSelect_General";

        private const string SETTINGS_CATEGORY = "LanguageCategory";

        /// <summary>
        /// Format for the failure log entry, where {0} receives SelectedUserLanguage; a culture
        /// named "de-DE" gives "Error saving user culture 'de-DE'.".
        /// </summary>
        private const string ERROR_LOG_FORMAT_ON_SAVE = "Error saving user culture '{0}'.";

        private readonly ILayoutManager _layoutManager;

        private readonly IConfirmMessageController _confirmMessageController;

        private readonly ILogger _logger;

        #endregion fields

        public LanguageSettingsConfigModel(
              ILayoutManager layoutManager,
              ISettingsManager settingsManager,
              IConfirmMessageController confirmMessageController,
              ILoggerService loggerService
            )
        {
            _layoutManager = layoutManager;
            _confirmMessageController = confirmMessageController;
            // The logger is keyed by the runtime type of this instance.
            _logger = loggerService.GetLogger(GetType());

            // Uses the same section key, titles and order hint as the module's general section;
            // the returned ISection receives the Language category.
            var settingsSection = settingsManager.CreateSection(SETTINGS_SECTION, BasicResources.GeneralSettings,
                BasicResources.GeneralSettings, new Uri(SETTINGS_ICON_URI), SECTION_ORDER_HINT);

            // The first delegate builds the view on demand and the second saves the selection; the
            // third ignores its argument, so loading changes nothing here.
            Content = new Content(() => CreateLayoutableView(_layoutManager), settings => TrySaveCurrentCulture(),
                dummy => { });

            // Order hint 5 places Language among the section's other categories, whose hints are
            // 10 and 30.
            settingsSection.AddCategory(SETTINGS_CATEGORY, Resources.Language, CATEGORY_ORDER_HINT, Content);
        }

        #region private

        private object CreateLayoutableView(ILayoutManager layoutManager)
        {
            // The view is created in the Settings context with this instance as its model, so the
            // view model reads and writes SelectedUserLanguage here.
            var view = layoutManager.CreateLayoutableView<ILanguageSettingsConfigView, ILanguageSettingsConfigViewModel, ILanguageSettingsConfigModel>(ContextCategory.Settings, this);
            view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
            
            // The selection is reset every time the view is built, so each opening starts from the
            // culture currently in effect and not from an earlier unsaved pick.
            SelectedUserLanguage = CultureInfo.CurrentUICulture;
            return view.View;
        }

        private void TrySaveCurrentCulture()
        {
            try
            {
                // Requires SelectedUserLanguage to be non-null, which holds once the view has been
                // created; the numeric culture identifier is stored, not the culture name.
                SidexisLocalization.SaveUserCulture(SelectedUserLanguage.LCID);
                _logger.Info($"UserCulture '{SelectedUserLanguage}' saved.");
            }
            catch (SecurityException ex)
            {
                // Only SecurityException is handled: it is logged and reported to the user, and
                // any other exception reaches whoever runs the save delegate.
                _logger.Error(string.Format(ERROR_LOG_FORMAT_ON_SAVE, SelectedUserLanguage), ex);
                _confirmMessageController.Show(new ConfirmMessage(Resources
                    .ErrorSavingLanguageSetting));
            }
        }

        #endregion private

        #region ILanguageSettingsConfigModel

        /// <inheritdoc />
        public IContent Content { get; set; }

        /// <inheritdoc />
        public CultureInfo SelectedUserLanguage { get; set; }

        /// <inheritdoc />
        public IReadOnlyList<CultureInfo> AvailableCultures
        {
            // Read on every access and not cached, so the list always mirrors SidexisLocalization.
            get { return SidexisLocalization.AvailableCultures; }
        }

        /// <inheritdoc />
        public CultureInfo GetSupportedCulture(CultureInfo preferredCulture)
        {
            return SidexisLocalization.GetSupportedCulture(preferredCulture);
        }

        #endregion ILanguageSettingsConfigModel
    }
}
