/*
 * Code-behind for a session gallery view. The constructor makes the given view model the data
 * context, keeps the view model's categorized configuration and then builds the XAML. The
 * overridden properties keep the view visible in fullscreen, disable the host's vertical
 * scrollbar, supply a localized title, and throw when a preview URI is requested. A double click
 * on a list entry runs the view model's restore command for the selected session. A change in
 * height switches the inner scroll viewer's vertical scrollbar at 650.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Exceptions;
using System;

namespace Evvovik.Presentation.MediaManagement
{
  public partial class SessionGallery
  {
    #region Fields

    public SessionGalleryViewModel ViewModel { get; set; }

    #endregion

    #region Constructor

    public SessionGallery(SessionGalleryViewModel viewModel)
    {
      DataContext = ViewModel = viewModel;
      // Assigned before InitializeComponent, so the CategorizedConfiguration override returns it
      // from that point on.
      _categorizedConfiguration = viewModel.CategorizedConfiguration;
      InitializeComponent();
    }

    #endregion

    #region Overridden properties

    public override bool RemainVisibleInFullscreenMode => true;

    public override ScrollBarVisibility VerticalScrollBarVisibility => ScrollBarVisibility.Disabled;

    public override string ViewTitle
    {
      get { return Evvovik.MediaManagement.Resources.Properties.Resources.SessionGalleryDockTitle; }
    }

    public override Uri PreviewUri
    {
      get { throw new OwsNotSupportedException("PreviewUri is not supported"); }
    }

    #endregion

    #region Overridden protected properties

    private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

    protected override IOwsCategorizedConfiguration CategorizedConfiguration
    {
      get { return _categorizedConfiguration; }
    }

    #endregion
    #region Eventhandling

    #region UI eventhandling

    /// <summary>
    /// Opens the session that corresponds to the selected item when the list box (i.e. the session list) is double clicked
    /// </summary>
    private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Walks up from the clicked element to its enclosing ListBoxItem inside the session list; a
      // click outside any item finds none and does nothing.
      var lixViewItem = (e.OriginalSource as FrameworkElement).TryFindParent<ListBoxItem>(lbxSession);

      if (lixViewItem == null)
        return;

      // The command receives the list's selected item, not the ListBoxItem found above, and runs
      // only if it accepts that item.
      if (ViewModel != null && ViewModel.RestoreSessionCommand.CanExecute(lbxSession.SelectedItem))
        ViewModel.RestoreSessionCommand.Execute(lbxSession.SelectedItem);
    }
    #endregion

    #region Window eventhandling

    /// <summary>
    /// if h is smaller than 650, switch off the vertical scrollbar
    /// </summary>
    private void SessionGallery_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (e == null)
        return;

      if (e.HeightChanged)
      {
        var size = e.NewSize;
        // Example: a new height of 600 disables the scrollbar, while 650 or more sets it to Auto.
        if (size.Height < 650)
        {
          PART_ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }
        else
        {
          PART_ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
      }
    }
    #endregion

    #endregion
  }
}
