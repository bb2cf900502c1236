/*
 * A dockable WPF view for the media gallery that takes its data context and configuration source
 * from the view model it is given. On construction it raises the stored layout widths for this
 * view to at least 500, writing station-specific layout back only if a width changed. Becoming
 * visible makes the model try to update its items, takes keyboard focus and removes a
 * hardware-rendering token; becoming hidden adds one. Keyboard focus inside the view is mirrored
 * to the view model, and vertical scrolling is enabled only below 650 height.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Presentation.MediaManagement
{
  public partial class MediaGallery : DockAbleView
  {
    /// <summary>
    /// Matched against each layout entry's Id to find this view's entry.
    /// </summary>
    private const string ConfigurationId = "Evvovik.Presentation.MediaManagement.MediaGallery";

    private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

    public MediaGallery(MediaGalleryViewModel viewModel)
    {
      DataContext = ViewModel = viewModel;
      // Must run before AssureMinWidth, which reads this field; the explicit cast throws
      // InvalidCastException if the object is of another type.
      _categorizedConfiguration = (IOwsCategorizedConfiguration) viewModel.CategorizedConfiguration;
      InitializeComponent();
      AssureMinWidth(500);
      IsVisibleChanged += MediaGallery_IsVisibleChanged;
    }

    public override ScrollBarVisibility VerticalScrollBarVisibility => ScrollBarVisibility.Disabled;

    public MediaGalleryViewModel ViewModel { get; set; }

    public override bool RemainVisibleInFullscreenMode => true;

    public override string ViewTitle => Evvovik.MediaManagement.Resources.Properties.Resources.MediaGalleryDockTitle;

    public override Uri PreviewUri
    {
      get { throw new OwsNotSupportedException("PreviewUri is not supported"); }
    }

    protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

    private void MediaGallery_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
    {
      if ((bool) eventArgs.NewValue)
      {
        ViewModel.Model.TryUpdateItems();
        // Removing on show and adding on hide keeps the token calls paired across visibility
        // changes.
        RenderModeSwitcher.RemoveEnableHardwareRenderingToken();
        Keyboard.Focus(this);
      }
      else
        RenderModeSwitcher.AddEnableHardwareRenderingToken();
    }

    private void AssureMinWidth(double minWidth)
    {
      // If no station-specific layout loads, nothing is adjusted, even when a global entry exists.
      var configuration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<LayoutConfiguration>();
      if (configuration == null)
        return;

      var dockableViewConfiguration =
          configuration.Configurations.FirstOrDefault(conf => conf.Id == ConfigurationId);
      // Falls back to the global layout's entry, which is only saved by adding it to the
      // station-specific list below.
      if (dockableViewConfiguration == null)
      {
        var globalConfiguration = _categorizedConfiguration.LoadGlobalConfigurationFor<LayoutConfiguration>();

        dockableViewConfiguration = globalConfiguration?.Configurations.FirstOrDefault(
            conf => conf.Id == ConfigurationId);

        if (dockableViewConfiguration == null)
          return;
      }

      var changed = false;

      // Each width is raised on its own; floating 400, docked 600, current 450 become 500, 600,
      // 500.
      if (dockableViewConfiguration.FloatingMinWidth < minWidth)
      {
        dockableViewConfiguration.FloatingMinWidth = minWidth;
        changed = true;
      }

      if (dockableViewConfiguration.DockedMinWidth < minWidth)
      {
        dockableViewConfiguration.DockedMinWidth = minWidth;
        changed = true;
      }

      if (dockableViewConfiguration.CurrentWidth < minWidth)
      {
        dockableViewConfiguration.CurrentWidth = minWidth;
        changed = true;
      }

      if (!changed)
        return;

      // An entry taken from the global layout gives -1 and is appended; a station entry is
      // reassigned in place.
      var index = configuration.Configurations.IndexOf(dockableViewConfiguration);
      if (index == -1)
        configuration.Configurations.Add(dockableViewConfiguration);
      else
        configuration.Configurations[index] = dockableViewConfiguration;

      _categorizedConfiguration.StoreStationSpecificConfigurationFor(configuration);
    }
    
    private void MainGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
    {
      // Focus is taken only when neither the view nor a descendant holds it, so clicking an inner
      // control keeps its focus.
      if (IsKeyboardFocusWithin)
        return;

      if( Keyboard.FocusedElement == this)
        return;
      
      Keyboard.Focus(this);
    }

    private void MediaGallery_OnIsKeyboardFocusWithinChanged(object sender,
      DependencyPropertyChangedEventArgs eventArgs)
    {
      var vm = ViewModel;
      if (vm == null)
        return;

      vm.IsKeyBoardFocused = (bool) eventArgs.NewValue;
    }
    
    private void MediaGallery_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (e == null) return;

      if (!e.HeightChanged) return;

      // A height of 600 gives Auto scrolling; 650 or more disables the scroll bar.
      if (e.NewSize.Height < 650) PART_ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
      else PART_ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
    }
  }
}
