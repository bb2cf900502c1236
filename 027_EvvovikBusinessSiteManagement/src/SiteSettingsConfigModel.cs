/*
 * Presents the site configuration and site logo in a settings category and saves them through
 * ISiteManager. The constructor stores its dependencies and registers a "SiteCategory" whose
 * Content delegates build the view, save and reload. The configuration model is loaded lazily on
 * first access and cached until the load delegate replaces it. A new logo stream is validated with
 * CheckLogo. That result also decides whether later LogoFilename writes take effect, so the view
 * must set TransientLogo before LogoFilename. Saving passes the cached model and the current logo
 * stream together, and turns any failure into a published confirm message.
 */
using System;
using System.IO;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.SiteManagement.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using VelnoLin.Tools.Context;
using Help = Evvovik.Sidexis.Business.Common.Contracts.Help.Help;
using Resources = Evvovik.SiteManagement.Resources.Properties.Resources;
using VelnoLin.Resources.Properties;

namespace Evvovik.Business.SiteManagement
{
    /// <summary>
    /// The implementation of the <see cref="ISiteSettingsConfigModel" /> interface.
    /// </summary>
    public class SiteSettingsConfigModel : ISiteSettingsConfigModel
    {
        #region fields

        /// <summary>
        /// Static, so every instance shares it and each constructor overwrites it with its own
        /// aggregator.
        /// </summary>
        private static IOwsEventAggregator _eventAggregator;

        private readonly ILayoutManager _layoutManager;

        private readonly ISiteManager _siteManager;

        private ISiteModel _siteConfiguration;

        /// <summary>
        /// The stream is owned here and closed when TransientLogo is assigned again, including the
        /// null assignment made by LoadConfiguration.
        /// </summary>
        private Stream _transientLogo;

        /// <summary>
        /// Holds the result of the most recent CheckLogo call; it starts as false, so LogoFilename
        /// writes are dropped until a logo has been accepted.
        /// </summary>
        private bool _canSaveLogo;

        #endregion fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SiteSettingsConfigModel"/> class.
        /// </summary>
        public SiteSettingsConfigModel(ISection generalSection, ILayoutManager layoutManager, ISiteManager siteManager, IOwsEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _layoutManager = layoutManager;
            _siteManager = siteManager;
            InitializeSettings(generalSection);
        }

        #endregion Constructors

        #region UiSettings.Prolog METHODS

        private object CreateLayoutableView(ILayoutManager layoutManager)
        {
            var view = layoutManager.CreateLayoutableView<ISiteSettingsConfigView, ISiteSettingsConfigViewModel, ISiteSettingsConfigModel>(ContextCategory.Settings, this);
            view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
            
            return view.View;
        }
        
        private string GetNewDefaultName()
        {
            return Resources.UndefinedSiteName;
        }

        #endregion UiSettings.Prolog METHODS

        #region Settings

        /// <summary>
        /// The content used for the settings category.
        /// </summary>
        public IContent Content { get; set; }

        private void InitializeSettings(ISection section)
        {
            // The view is built lazily, saving writes the cached model, and loading discards it
            // and reloads; both callbacks ignore their settings argument.
            Content = new Content(() => CreateLayoutableView(_layoutManager), (settings) => SaveConfiguration(), (settings) => LoadConfiguration());
            // Order hint 10 places the Site category between Language (5) and User (30) in the
            // shared section.
            section.AddCategory("SiteCategory", Resources.Site, 10, null, Content);
        }

        #endregion Settings

        #region logo

        /// <summary>
        /// Gets or sets the name of the site's logo file.
        /// </summary>
        public string LogoFilename
        {
            get
            {
                return SiteConfiguration.LogoFilename;
            }
            set
            {
                // A file name is written only while the last checked logo was accepted; otherwise
                // the assignment is ignored without notice.
                if (_canSaveLogo)
                {
                    SiteConfiguration.LogoFilename = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="Stream"/> object containing the logo to display.
        /// </summary>
        public Stream TransientLogo
        {
            get
            {
                return _transientLogo;
            }
            set
            {
                // The previous stream is closed before the new value is checked, whatever the
                // check returns.
                if (_transientLogo != null)
                {
                    _transientLogo.Close();
                }

                // LoadConfiguration passes null here, so CheckLogo's answer for null decides
                // whether LogoFilename can be written after a reload.
                _canSaveLogo = _siteManager.CheckLogo(value);

                if (_canSaveLogo)
                {
                    _transientLogo = value;
                }
                else
                {
                    // A rejected stream is not stored and the user sees a format message instead.
                    _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(BasicResources.FormatNotSupported));
                }
            }
        }

        /// <summary>
        /// Gets the path to the site settings.
        /// </summary>
        public string SiteConfigPath
        {
            get
            {
                return _siteManager.ConfigurationFilePath;
            }
        }

        #endregion logo

        #region SiteConfiguration

        /// <summary>
        /// Gets the Site Configuration.
        /// </summary>
        public ISiteModel SiteConfiguration
        {
            get
            {
                // The first access loads from ISiteManager and later accesses return the same
                // object, so edits collect on it until they are saved or reloaded.
                return _siteConfiguration ?? (_siteConfiguration = _siteManager.LoadConfiguration());
            }
        }

        #region save/load

        private void SaveConfiguration()
        {
            try
            {
                // The logo may be null when none was chosen or accepted; the model is taken from
                // SiteConfiguration, which loads it first if needed.
                _siteManager.SaveConfiguration(SiteConfiguration, TransientLogo);
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred; a wrapper around an IO error shows
                // the IO message and not the wrapper's text.
                var confirmMessage = new ConfirmMessage(string.Format(BasicResources.SaveErrorMessage, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(confirmMessage);
            }
        }

        private void LoadConfiguration()
        {
            // Going through the setter closes any pending logo stream and rechecks with null,
            // which resets _canSaveLogo.
            TransientLogo = null;
            // Replaces the cached model, so unsaved edits made to the previous instance are
            // dropped.
            _siteConfiguration = _siteManager.LoadConfiguration();
        }

        #endregion save/load

        #endregion SiteConfiguration
    }
}
