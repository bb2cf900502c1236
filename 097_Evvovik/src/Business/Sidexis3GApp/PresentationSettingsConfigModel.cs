/*
 * Backs the presentation settings page by editing two configuration objects in memory: one holds
 * the projection type and focus-point line thickness, the other holds the graphics performance
 * mode. The constructor gives a content object to the general settings section; its callbacks
 * build the view, save and reload. Property setters change the in-memory objects, mark the content
 * modified and set change flags. On save, only the changed objects are stored per station, a
 * thickness change is published as an event, and a projection or graphics change requires a
 * restart.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Configuration.PresentationConfiguration;
using static VelnoLin.Business.MediaManagement.Contracts.Configuration.PresentationConfiguration.SidexisPresentationConfiguration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Sidexis3GApp.Settings;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis3GApp.Resources.Properties;
using VelnoLin.Tools.Context;
using VelnoLin.Business.MediaManagement.Contracts.Events.PresentationSettingsEvents;
using VelnoLin.Business.Model.Contracts.Events;
using Resources = Evvovik.Sidexis3GApp.Resources.Properties.Resources;
using CommonResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;

namespace Evvovik.Business.Sidexis3GApp
{
   public class PresentationSettingsConfigModel : NotifyPropertyChangedBase, IPresentationSettingsConfigModel
   {
      //----------------------------------------------------------------------
      public PresentationSettingsConfigModel(ISection generalSection, ILayoutManager layoutManager, IOwsCategorizedConfiguration configuration, IOwsEventAggregator eventAggregator)
      {
         // The callbacks ignore their argument and run only when invoked, so they can refer to
         // fields that are assigned after this line.
         _content = new Content(CreateLayoutableView, _ => SaveConfiguration(), _ => LoadConfiguration(), null);

         generalSection.AddCategory("PresentationCategory", CommonResources.PresentationConfigurationTitle, 30, _content);

         _layoutManager = layoutManager;
         _configuration = configuration;
         _eventAggregator = eventAggregator;

         // Must run after _configuration is assigned, because loading reads from it; it fills both
         // configuration objects before any property getter is used.
         LoadConfiguration();
      }

      #region IPresentationSettingsConfigModel ----------------------------

      public CephProjectionType CephProjectionType
      {
         get => _cephConfig.CephProjectionType;
         set
         {
            // Assigning the current value is a no-op, so it neither marks the page modified nor
            // forces a restart.
            if (_cephConfig.CephProjectionType == value)
               return;

            _cephConfig.CephProjectionType = value;
            _content.IsModified = true;
            // This flag makes SaveConfiguration store the object and require a restart.
            _apPaChanged = true;
         }
      }

      public int FocusPointLineThickness
      {
         // Only the getter clamps; the setter stores the raw value. For example, a stored value
         // above the maximum reads back as the maximum.
         get => Math.Max(PresentationSettingsDefinitions.FocusPointThicknessMinValue, Math.Min(_cephConfig.FocusPointLineThickness, PresentationSettingsDefinitions.FocusPointThicknessMaxValue));
         set
         {
            if (_cephConfig.FocusPointLineThickness == value)
               return;

            _cephConfig.FocusPointLineThickness = value;
            _content.IsModified = true;
         }
      }

      public GraphicPerformanceMode PerformanceMode
      {
         get
         {
            // OpenGl reads as HIGH and D2D as MID; any other stored mode, Disabled included, reads
            // as LOW.
            switch(_sidexisPresentationConfig.PerformanceMode)
            {
               case VisualizationPerformanceMode.UseOpenGl:
                  return GraphicPerformanceMode.HIGH;
               case VisualizationPerformanceMode.UseD2D:
                  return GraphicPerformanceMode.MID;
               default:
                  return GraphicPerformanceMode.LOW;
            }
         }
         set
         {
            VisualizationPerformanceMode mode;

            // This is the inverse of the getter: LOW, or any unlisted value, is stored as
            // Disabled.
            switch(value)
            {
               case GraphicPerformanceMode.HIGH:
                  mode = VisualizationPerformanceMode.UseOpenGl;
                  break;
               case GraphicPerformanceMode.MID:
                  mode = VisualizationPerformanceMode.UseD2D;
                  break;
               default:
                  mode = VisualizationPerformanceMode.Disabled;
                  break;
            }

            // The comparison happens after mapping, so setting HIGH while OpenGl is already stored
            // changes nothing.
            if(_sidexisPresentationConfig.PerformanceMode == mode)
               return;

            _sidexisPresentationConfig.PerformanceMode = mode;
            _content.IsModified = true;
            _graphicsSettingsChanged = true;
         }
      }
      #endregion

      #region Help ---------------------------------------------------------

      private void SaveConfiguration()
      {
         // Compares the clamped getter with the baseline taken at load or at the last save. For
         // example, a baseline of 2 and a new value of 4 counts as changed.
         bool rulerThicknessChanged = FocusPointLineThickness != _initialFocusPointLineThickness;

         // The first object is stored when either the thickness or the projection changed.
         if (rulerThicknessChanged || _apPaChanged)
         {
            if (_cephConfig == null)
               return;

            _configuration.StoreStationSpecificConfigurationFor(_cephConfig);
         }
         // The graphics object is stored only when the performance mode changed.
         if(_graphicsSettingsChanged)
         {
            if(_sidexisPresentationConfig == null)
               return;

            _configuration.StoreStationSpecificConfigurationFor(_sidexisPresentationConfig);
         }

         if(rulerThicknessChanged)
         {
            // The event carries the old baseline and the new clamped value. The baseline then
            // moves to the stored value, so a second save does not publish again.
            _eventAggregator.GetEvent<FocusPointLineThicknessChangedEvent>().Publish(new FocusPointLineThicknessChangedEventArgs(_initialFocusPointLineThickness, FocusPointLineThickness));
            _initialFocusPointLineThickness = _cephConfig.FocusPointLineThickness;
         }

         // Only projection or graphics changes need a restart; a thickness change alone takes
         // effect through the event. The flag is recomputed on every save.
         _content.IsRestartRequired = _graphicsSettingsChanged || _apPaChanged;

         if(_content.IsRestartRequired)
         {
            var message = new ConfirmMessage(Resources.PresentationSettingsChangedMessage);
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(message);
         }

         // Clearing the flags makes the next save react only to edits made after this one.
         _apPaChanged = false;
         _graphicsSettingsChanged = false;
      }

      //----------------------------------------------------------------------
      private void LoadConfiguration()
      {
         // Configuration objects are read again on every call, so the content's load callback
         // discards unsaved in-memory edits and clears the change flags.
         _cephConfig = null;
         _sidexisPresentationConfig = null;

         // Both fields were just set to null, so this branch always runs. The object falls back
         // from station-specific, to global, to new defaults.
         if(_cephConfig == null)
         {
            _cephConfig = _configuration.LoadStationSpecificConfigurationFor<PresentationConfiguration>();

            if(_cephConfig == null)
            {
               _cephConfig = _configuration.LoadGlobalConfigurationFor<PresentationConfiguration>() ?? new PresentationConfiguration();
            }

            // Baseline for detecting thickness changes on save, set whenever the object is
            // loaded.
            _initialFocusPointLineThickness = _cephConfig.FocusPointLineThickness;
         }

         if(_sidexisPresentationConfig == null)
         {
            // Unlike the first object, this one has no global fallback: it is station-specific or
            // new defaults.
            _sidexisPresentationConfig = _configuration.LoadStationSpecificConfigurationFor<SidexisPresentationConfiguration>() ?? new SidexisPresentationConfiguration();
         }

         _apPaChanged = false;
         _graphicsSettingsChanged = false;
      }

      //----------------------------------------------------------------------
      private object CreateLayoutableView()
      {
         // Passes this model, so the view model reads and writes the properties above; only the
         // View part is returned to the content.
         var layoutableView = _layoutManager.CreateLayoutableView<IPresentationSettingsConfigView, IPresentationSettingsConfigViewModel, IPresentationSettingsConfigModel>(ContextCategory.presentationSettings, this);
                 layoutableView.RegisterContextHelp(Help.HelpFilename, CommonResources.HelpTitle, string.Empty, Help.OnlineHelpUrl);
         return layoutableView.View;
      }

      #endregion

      private readonly ILayoutManager _layoutManager;
      private readonly Content _content;
      private readonly IOwsCategorizedConfiguration _configuration;
      private readonly IOwsEventAggregator _eventAggregator;

      private PresentationConfiguration _cephConfig;
      private SidexisPresentationConfiguration _sidexisPresentationConfig;

      /// <summary>
      /// Set by the projection setter and by nothing else; cleared on load and on save.
      /// </summary>
      private bool _apPaChanged;
      private bool _graphicsSettingsChanged;
      
      /// <summary>
      /// Thickness as of the last load or save, used to decide whether to publish the change event.
      /// </summary>
      private int _initialFocusPointLineThickness = 0;
   }
}
