/*
 * Code-behind of the media gallery view. On construction it raises the gallery's stored layout
 * widths to at least 500, writing them back as station-specific configuration, and it routes
 * timeline item activation to the view model. The ViewModel setter moves the reset-selection
 * subscription from the old view model to the new one and makes the new one the DataContext.
 * Becoming visible refreshes the model's items, gives up a hardware-rendering token, takes
 * keyboard focus and clears the classification filter; becoming hidden adds the token back.
 * Keyboard focus inside the view is mirrored into the view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.UI.Controls.Odontogram;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Exceptions;
using Evvovik.Presentation.MediaManagement.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;
using Evvovik.Sidexis.Presentation.Common.MultiSelectComboBox;

namespace Evvovik.Presentation.MediaManagement
{
  public partial class MediaGallery : IMediaGallery
  {
    private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
    private IMediaGalleryViewModel _viewModel;

    public MediaGallery(IOwsCategorizedConfiguration categorizedConfiguration)
    {
      _categorizedConfiguration = categorizedConfiguration;
      InitializeComponent();
      // Must run after InitializeComponent and needs _categorizedConfiguration, which is assigned
      // just above.
      AssureMinWidth(500);

      IsVisibleChanged += MediaGallery_IsVisibleChanged;
      // An item activated in the timeline (double click, Enter) is displayed.
      Timeline.ItemActivated += (sender, args) => (_viewModel as MediaGalleryViewModel)?.MediaRegister(sender, args);
    }

    public IMediaGalleryViewModel ViewModel
    {
      get
      {
        return _viewModel;
      }
      set
      {
        // Unsubscribing from the old view model keeps it from clearing this view's selections
        // after it has been replaced.
        if (_viewModel != null)
        {
          _viewModel.ResetSelectionRequired -= ViewModelOnOnResetSelectionRequired;
        }

        _viewModel = value;
        // Bindings in the XAML follow the same object through DataContext.
        DataContext = value;
        
        if (_viewModel != null)
        {
          _viewModel.ResetSelectionRequired += ViewModelOnOnResetSelectionRequired;
        }
      }
    }

    public override bool RemainVisibleInFullscreenMode => true;

    public override string ViewTitle
    {
      get
      {
        return Evvovik.MediaManagement.Resources.Properties.Resources.MediaGalleryDockTitle;
      }
    }

    public override System.Uri PreviewUri
    {
      // Any read of this property throws.
      get { throw new OwsNotSupportedException("PreviewUri is not supported"); }
    }

    protected override IOwsCategorizedConfiguration CategorizedConfiguration
    {
      get { return _categorizedConfiguration; }
    }

    private void MediaGallery_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
    {
      // On becoming visible the model updates first; the code then falls through to the visible
      // branch below.
      if ((bool)eventArgs.NewValue)
      {
        ViewModel.Model.TryUpdateItems();
      }
      
      if (!(bool)eventArgs.NewValue)
      {
        // Hiding adds a hardware-rendering token and returns before any focus or filter handling.
        RenderModeSwitcher.AddEnableHardwareRenderingTocken();
        return;
      }

      RenderModeSwitcher.RemoveEnableHardwareRenderingTocken();
      Keyboard.Focus(this);
      cmbClassificationFilter.ClearSelectedItems();
    }

    private void AssureMinWidth(double minWidth)
    {
      LayoutConfiguration layoutConfig = _categorizedConfiguration.LoadStationSpecificConfigurationFor<LayoutConfiguration>();

      // With no station-specific layout at all, the method stops without trying the global layout.
      if (layoutConfig == null)
      {
        return;
      }
        

      var mediaGalleryConfig = layoutConfig?.Configurations.FirstOrDefault(conf => conf.Id == "Evvovik.Presentation.MediaManagement.MediaGallery");

      // If the station layout has no gallery entry, the global layout is searched instead; if that
      // has none either, nothing changes.
      if (mediaGalleryConfig == null)
      {
        layoutConfig = _categorizedConfiguration.LoadGlobalConfigurationFor<LayoutConfiguration>();
        mediaGalleryConfig = layoutConfig?.Configurations.FirstOrDefault(conf => conf.Id == "Evvovik.Presentation.MediaManagement.MediaGallery");
        
        if (mediaGalleryConfig == null)
        {
          return;
        }
      }

      // Each width is raised to minWidth independently. With min 500 and floating 300, docked 600,
      // current 450, floating and current become 500, docked stays 600, and the layout is saved.
      bool needsSave = false;

      if (mediaGalleryConfig.FloatingMinWidth < minWidth)
      {
        mediaGalleryConfig.FloatingMinWidth = minWidth;
        needsSave = true;
      }

      if (mediaGalleryConfig.DockedMinWidth < minWidth)
      {
        mediaGalleryConfig.DockedMinWidth = minWidth;
        needsSave = true;
      }

      if (mediaGalleryConfig.CurrentWidth < minWidth)
      {
        mediaGalleryConfig.CurrentWidth = minWidth;
        needsSave = true;
      }
      

      if (!needsSave)
      {
        return;
      }

      // The entry came from this same list, so it is normally found and written back in place;
      // otherwise it is appended.
      int indexOf = layoutConfig.Configurations.IndexOf(mediaGalleryConfig);
      
      if (indexOf != -1)
      {
        layoutConfig.Configurations[indexOf] = mediaGalleryConfig;
      }
      else
      {
        layoutConfig.Configurations.Add(mediaGalleryConfig);
      }

      // Saved as station-specific even when it was loaded from the global layout, so the next
      // start finds it in the station layout.
      _categorizedConfiguration.StoreStationSpecificConfigurationFor(layoutConfig);
    }

    private void ViewModelOnOnResetSelectionRequired(object sender, System.EventArgs eventArgs)
    {
      // Clears both the timeline selection and the odontogram selection when the view model asks
      // for a reset.
      Timeline.ClearSelectedItems();
      Odontogram.ClearSelection();
    }

    private void HandleOnDrop(object sender, DragEventArgs eventArgs)
    {
      WorkstationControl.HandleDrop(eventArgs);
    }

    private void MainGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
    {
      // A click takes focus only when the view does not already hold it, so a focused child
      // control keeps its focus.
      if (Keyboard.FocusedElement == this || IsKeyboardFocusWithin)
        return;

      Keyboard.Focus(this);
    }

    private void MediaGallery_OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
    {
      var viewModel = _viewModel as MediaGalleryViewModel;

      // Focus is mirrored only when the view model is a MediaGalleryViewModel.
      if (viewModel == null)
        return;

      viewModel.IsKeyBoardFocused = (bool)eventArgs.NewValue;
    }
  }
}
