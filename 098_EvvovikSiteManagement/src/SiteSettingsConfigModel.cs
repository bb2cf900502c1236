/*
 * Backs a site settings page. The constructor wraps a view factory and save and undo callbacks in
 * a Content object, then registers it as a category in the general settings section. The site
 * configuration is loaded from the site manager on first use and cached, next to a pending logo
 * stream. The view's view model is given this instance. Saving hands the configuration and logo to
 * the site manager, while undoing closes the pending logo and reloads the configuration, dropping
 * unsaved edits.
 */
#region Usings

using System.IO;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.SiteManagement.Resources.Properties;

#endregion

namespace Evvovik.SiteManagement
{
    public class SiteSettingsConfigModel
    {
        #region Fields

        private readonly ISiteManager _siteManager;
        /// <summary>
        /// Static, so each new instance replaces the aggregator used by all instances.
        /// </summary>
        private static IOwsEventAggregator _eventAggregator;
        private ISiteModel _siteConfiguration;
        private Stream _transientLogo;
        private bool _canSaveLogo;
        private IContent content;

        #endregion

        #region Constructor

        public SiteSettingsConfigModel(ISection generalSection,
            ISiteManager siteManager, IOwsEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _siteManager = siteManager;
            
            Content = new Content(Creator, OnSave, OnUndo, null);
            generalSection.AddCategory(
                "SiteCategory", Resources.Properties.Resources.Site, 10,
                null, Content, null, false);
        }

        #endregion

        #region Content

        public IContent Content
        {
            get => content;
            set
            {
                content = value;
            }
        }

        #endregion

        #region Public Properties

        public string LogoFilename { set => SiteConfiguration.LogoFilename = value; }

        public ISiteModel SiteConfiguration
        {
            get
            {
                // Loaded on first access and then cached; OnUndo replaces the cached copy with a
                // fresh load.
                return _siteConfiguration ?? (_siteConfiguration = _siteManager.LoadConfiguration());
            }
        }

        public Stream TransientLogo
        {
            get => _transientLogo;
            set
            {
                // The previous pending stream is closed before the new value is checked, even when
                // the new value is then rejected.
                if (_transientLogo != null)
                {
                    _transientLogo.Close();
                }

                if (_canSaveLogo = _siteManager.CheckLogo(value))
                {
                    _transientLogo = value;
                    return;
                }

                // A value that CheckLogo rejects is not stored; an unsupported-format message is
                // published instead.
                _eventAggregator
                    .GetEvent<ConfirmMessageEvent>()
                    .Publish(new ConfirmMessage(BasicResources.FormatNotSupported, null, false));
            }
        }

        #endregion

        #region Private Methods

        private object Creator()
        {
            return new SiteSettingsConfigView(new SiteSettingsConfigViewModel(this));
        }

        private void OnSave(IContent settings)
        {
            _siteManager.SaveConfiguration(SiteConfiguration, TransientLogo);
        }

        private void OnUndo(IContent settings)
        {
            // Going through the property closes any pending logo stream.
            TransientLogo = null;
            _siteConfiguration = _siteManager.LoadConfiguration();
        }

        #endregion
    }
}
