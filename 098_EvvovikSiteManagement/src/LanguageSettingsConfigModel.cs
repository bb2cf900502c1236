using System.Globalization;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.SiteManagement
{
    /// <summary>
    /// A model class for language settings
    /// </summary>
    public sealed class LanguageSettingsConfigModel
    {
        private IContent mContent;
        private CultureInfo mSelectedUserLanguage;

        public LanguageSettingsConfigModel(ISection generalSection)
        {
            // Screen creation and saving are deferred to the settings framework through these
            // callbacks; the model keeps no view of its own.
            Content = new Content(GetLanguageSettingScreen, Save, dummy => { }, null);
            // Registering here means constructing the model is enough to show the category, which
            // is why startup only resolves it.
            generalSection.AddCategory("LanguageCategory", Resources.Properties.Resources.Language, 5, Content, null, null, false);
        }

        /// <summary>
        /// Returns the <see cref="IContent" /> of this model.
        /// </summary>
        public IContent Content
        {
            get
            {
                return mContent;
            }

            set
            {
                mContent = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected <see cref="System.Globalization.CultureInfo" />.
        /// </summary>
        public CultureInfo SelectedUserLanguage
        {
            get
            {
                return mSelectedUserLanguage;
            }

            set
            {
                mSelectedUserLanguage = value;
            }
        }

        /// <summary>
        /// Creates the UI element for the model.
        /// </summary>
        /// <returns></returns>
        private object GetLanguageSettingScreen()
        {
            LanguageSettingsConfigView view = new LanguageSettingsConfigView(new LanguageSettingsConfigViewModel(this));
            // Set after the view model is built; the view model reads the model only through its
            // getter, so the list shows this culture once bindings resolve.
            SelectedUserLanguage = CultureInfo.CurrentUICulture;
            return view;
        }

        /// <summary>
        /// Saves the model
        /// </summary>
        /// <param name="settings"></param>
        private void Save(IContent settings)
        {
            // Precondition: SelectedUserLanguage is non-null, which holds once the screen has been
            // created, since line 65 assigns it.
            SidexisLocalization.SaveUserCulture(SelectedUserLanguage.LCID);
        }
    }
}
