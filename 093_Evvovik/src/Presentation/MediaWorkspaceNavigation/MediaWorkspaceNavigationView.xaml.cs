/*
 * Code-behind for the docked navigation view. It sets the view model as DataContext and mirrors
 * the view model's Title into ViewTitle. When workspaces are added to the list, it asks the owning
 * dock host to highlight this view. When a workspace is selected, it scrolls that workspace into
 * view.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Docking;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
    /// <summary>
    /// Interaction logic for MediaWorkspaceNavigationView.xaml
    /// </summary>
    public partial class MediaWorkspaceNavigationView
    {
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        private string _viewTitle;

        public MediaWorkspaceNavigationView(MediaWorkspaceNavigationViewModel viewModel, IOwsCategorizedConfiguration categorizedConfiguration)
        {
            DataContext = viewModel;
            // The title is captured here and refreshed on later changes, which reach the dock
            // through the ViewTitle notification below.
            _viewTitle = viewModel.Title;
            // The handler is not removed in this class, so the view model keeps a reference to
            // this view.
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            _categorizedConfiguration = categorizedConfiguration;

            // Must run before lbxWorkspaces is used, because InitializeComponent creates that
            // named list.
            InitializeComponent();

            lbxWorkspaces.ItemContainerGenerator.ItemsChanged += HandleItemsChanged;
        }

        public override bool RemainVisibleInFullscreenMode => true;
        public override string ViewTitle => _viewTitle;
        public override Uri PreviewUri => null;

        protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MediaWorkspaceNavigationViewModel.Title))
            {
                // Reads the title from sender, so the cast assumes only the navigation view model
                // raises this event.
                _viewTitle = ((MediaWorkspaceNavigationViewModel)sender).Title;
                NotifyPropertyChanged(nameof(ViewTitle));
            }
        }

        private void HandleItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            // Only additions trigger a highlight; removals, moves and resets are ignored.
            if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                return;

            // If the owner is null or not a DockHost, the pattern fails and nothing is
            // highlighted.
            if (DockHost.GetViewOwner(this) is DockHost host)
                host.HighlightDock(this);
        }

        private void Workspaces_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems == null)
                return;

            // Only the first added item is scrolled to; with several selected at once, the others
            // may stay off screen.
            if (e.AddedItems.Count >= 1)
                lbxWorkspaces.ScrollIntoView(e.AddedItems[0]);
        }
    }
}
