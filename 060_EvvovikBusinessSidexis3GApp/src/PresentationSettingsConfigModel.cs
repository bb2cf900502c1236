/*
 * Holds the presentation settings shown in a settings category: ceph projection type, focus-point
 * line thickness and graphics performance mode. The constructor registers a Content whose
 * callbacks build the view, save and reload, then loads the configuration objects once. Setters
 * write into the loaded objects, mark the content modified and set change flags. SaveConfiguration
 * uses those flags and a thickness baseline to decide what to store, which events to publish and
 * whether a restart is needed, then clears the flags. LoadConfiguration rereads both objects and
 * resets the flags and baseline.
 */
using VelnoLin.Business.MediaManagement.Contracts.Configuration.PresentationConfiguration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.Settings;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Common.Resources.Properties;
using CntxCat = VelnoLin.Tools.Context.ContextCategory;
using Cfg = VelnoLin.Business.MediaManagement.Contracts.Configuration.PresentationConfiguration.SidexisPresentationConfiguration;

namespace Evvovik.Business.Sidexis3GApp
{
    public class PresentationSettingsConfigModel : NotifyPropertyChangedBase, IPresentationSettingsConfigModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly Content _content;

        private readonly IOwsCategorizedConfiguration _configuration;
        private readonly IOwsEventAggregator _eventAggregator;
        private PresentationConfiguration _cephConfig;
        private Cfg _sidexisPresentationConfig;
        private bool _apPaChanged;
        private bool _graphicsSettingsChanged;
        private int _initialFocusPointLineThickness;

        public PresentationSettingsConfigModel(ISection generalSection, ILayoutManager layoutManager, IOwsCategorizedConfiguration configuration, IOwsEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // The first callback builds the view on demand, the second persists edits and the
            // third discards them by reloading from storage.
            _content = new Content(
                CreateLayoutableView,
                settings =>
                {
                    SaveConfiguration();
                    return;
                },
                settings =>
                {
                    LoadConfiguration();
                    return;
                }
           );

            generalSection.AddCategory("PresentationCategory", Resources.PresentationConfigurationTitle, 30, _content, null, null, false);

            _layoutManager = layoutManager;
            _configuration = configuration;

            // Must run after _configuration is assigned, since loading reads from it; the property
            // getters dereference the loaded objects, so they would throw before this runs.
            LoadConfiguration();
        }

        /// <summary>
        /// Changing the projection sets _apPaChanged, which makes the next save store the ceph
        /// configuration and require a restart.
        /// </summary>
        public CephProjectionType CephProjectionType
        {
            get => _cephConfig.CephProjectionType;
            set
            {
                if (_cephConfig.CephProjectionType != value)
                {
                    _content.IsModified = true;
                    _cephConfig.CephProjectionType = value;
                    _apPaChanged = true;
                }
            }
        }

        /// <summary>
        /// The getter clamps the stored value into the min to max range, so a stored value below
        /// the minimum reads as the minimum; the setter stores the raw value and sets no flag,
        /// because SaveConfiguration finds a change by comparing this getter with the baseline
        /// taken at load.
        /// </summary>
        public int FocusPointLineThickness
        {
            get
            {
                var lineThickness = _cephConfig.FocusPointLineThickness;
                if (lineThickness < PresentationSettingsDefinitions.FocusPointThicknessMinValue)
                {
                    lineThickness = PresentationSettingsDefinitions.FocusPointThicknessMinValue;
                }
                else if (lineThickness > PresentationSettingsDefinitions.FocusPointThicknessMaxValue)
                {
                    lineThickness = PresentationSettingsDefinitions.FocusPointThicknessMaxValue;
                }
                return lineThickness;
            }

            set
            {
                if (_cephConfig.FocusPointLineThickness != value)
                {
                    _cephConfig.FocusPointLineThickness = value;
                    _content.IsModified = true;
                }
            }
        }

        /// <summary>
        /// UseOpenGl reads as HIGH, UseD2D as MID, and Disabled or any other stored value as LOW.
        /// </summary>
        public GraphicPerformanceMode PerformanceMode
        {
            get
            {
                switch (_sidexisPresentationConfig.PerformanceMode)
                {
                    case Cfg.VisualizationPerformanceMode.UseOpenGl:
                        return GraphicPerformanceMode.HIGH;

                    case Cfg.VisualizationPerformanceMode.UseD2D:
                        return GraphicPerformanceMode.MID;

                    case Cfg.VisualizationPerformanceMode.Disabled:
                        return GraphicPerformanceMode.LOW;

                    default:
                        return GraphicPerformanceMode.LOW;
                }

            }
            set
            {
                // Starts as Disabled so a GraphicPerformanceMode value outside the listed cases is
                // stored as Disabled.
                var visualizationPerformanceMode = Cfg.VisualizationPerformanceMode.Disabled;

                switch (value)
                {
                    case GraphicPerformanceMode.HIGH:
                        visualizationPerformanceMode = Cfg.VisualizationPerformanceMode.UseOpenGl;
                        break;
                    case GraphicPerformanceMode.MID:
                        visualizationPerformanceMode = Cfg.VisualizationPerformanceMode.UseD2D;
                        break;
                    case GraphicPerformanceMode.LOW:
                        visualizationPerformanceMode = Cfg.VisualizationPerformanceMode.Disabled;
                        break;
                }

                // Example: setting MID while UseD2D is stored changes nothing and sets no flag.
                if (_sidexisPresentationConfig.PerformanceMode != visualizationPerformanceMode)
                {
                    _content.IsModified = true;
                    _sidexisPresentationConfig.PerformanceMode = visualizationPerformanceMode;
                    _graphicsSettingsChanged = true;
                }
            }
        }

        private void SaveConfiguration()
        {
            // Compares the clamped current thickness with the value recorded at the last load or
            // save; baseline 2 and current 3 counts as changed.
            var focusPointLineThicknessChanged = FocusPointLineThickness != _initialFocusPointLineThickness;
            if (focusPointLineThicknessChanged || _apPaChanged)
            {
                // A null object ends the save here, skipping the later stores, events and flag
                // reset.
                if (_cephConfig == null)
                {
                    return;
                }

                // Stored when either the thickness or the projection changed.
                _configuration.StoreStationSpecificConfigurationFor(_cephConfig);
            }

            if (_graphicsSettingsChanged)
            {
                if (_sidexisPresentationConfig == null)
                {
                    return;
                }

                _configuration.StoreStationSpecificConfigurationFor(_sidexisPresentationConfig);
            }

            if (focusPointLineThicknessChanged)
            {
                // The baseline is sent as the old value and the clamped current thickness as the
                // new one.
                _eventAggregator.GetEvent<VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents.FocusPointLineThicknessChangedEvent>().Publish(new VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents.FocusPointLineThicknessChangedEventArgs(_initialFocusPointLineThickness, FocusPointLineThickness));
                // Moves the baseline to the saved value so a later save without edits does not
                // publish again.
                _initialFocusPointLineThickness = _cephConfig.FocusPointLineThickness;
            }

            // A thickness change alone needs no restart; only projection or performance mode
            // changes do.
            _content.IsRestartRequired = _graphicsSettingsChanged || _apPaChanged;

            if (_content.IsRestartRequired)
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Evvovik.Sidexis3GApp.Resources.Properties.Resources.PresentationSettingsChangedMessage));
            }

            // Cleared after saving so the next save reacts only to new edits.
            _apPaChanged = false;
            _graphicsSettingsChanged = false;
        }

        private void LoadConfiguration()
        {
            // Configs are reread from storage on every load, so in-memory edits not yet saved
            // are discarded.
            _cephConfig = null;
            _sidexisPresentationConfig = null;
            if (_cephConfig == null)
            {
                // Falls back from station-specific to global configuration, then to a
                // default-constructed object, so _cephConfig ends up non-null.
                _cephConfig = _configuration.LoadStationSpecificConfigurationFor<PresentationConfiguration>();
                if (_cephConfig == null)
                {
                    _cephConfig = _configuration.LoadGlobalConfigurationFor<PresentationConfiguration>() ?? new PresentationConfiguration();
                }

                // Baseline used by SaveConfiguration to detect thickness changes and as the old
                // value in the published event.
                _initialFocusPointLineThickness = _cephConfig.FocusPointLineThickness;
            }

            if (_sidexisPresentationConfig == null)
            {
                // No global fallback here: only the station-specific object or defaults.
                _sidexisPresentationConfig = _configuration.LoadStationSpecificConfigurationFor<Cfg>() ?? new Cfg();
            }

            // The reloaded objects hold no unsaved edits, so the change flags are cleared.
            _apPaChanged = false;
            _graphicsSettingsChanged = false;
        }

        /// <summary>
        /// Used by Content as the view factory; creates the view bound to this model through the
        /// layout manager, attaches context help and returns the view object to display.
        /// </summary>
        private object CreateLayoutableView()
        {
            var view = _layoutManager.CreateLayoutableView<IPresentationSettingsConfigView, IPresentationSettingsConfigViewModel, IPresentationSettingsConfigModel>(CntxCat.presentationSettings, this);
            view.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, string.Empty);
            return view.View;
        }
    }
}
