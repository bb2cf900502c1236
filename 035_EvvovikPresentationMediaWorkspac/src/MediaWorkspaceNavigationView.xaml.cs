/*
 * Hosts the workspace navigation list as a dockable view. When the view model's Title changes, it
 * raises ViewTitle. When items are added to the list, it asks the owning dock host to highlight
 * it. When an entry is selected, it scrolls that entry into view.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Docking;
using VelnoLin.Shell.Layout;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
	public partial class MediaWorkspaceNavigationView : DockAbleView, IMediaWorkspaceNavigationView
	{
		private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

		public MediaWorkspaceNavigationView(IOwsCategorizedConfiguration categorizedConfiguration)
		{
			_categorizedConfiguration = categorizedConfiguration;
			InitializeComponent();
			// Subscribed after InitializeComponent because the Workspaces list is only created
			// there.
			Workspaces.ItemContainerGenerator.ItemsChanged += HandleItemsChanged;
		}

		public IMediaWorkspaceNavigationViewModel ViewModel
		{
			get { return (IMediaWorkspaceNavigationViewModel)DataContext; }
			set
			{
				// Unhooking the old context first stops a replaced view model from still
				// triggering ViewTitle notifications on this view.
				if (DataContext is INotifyPropertyChanged dataContext)
				{
					dataContext.PropertyChanged -= OnViewModelPropertyChanged;
				}

				DataContext = value;

				if (DataContext is INotifyPropertyChanged newDataContext)
				{
					newDataContext.PropertyChanged += OnViewModelPropertyChanged;
				}
			}
		}

		public override bool RemainVisibleInFullscreenMode => true;

		public override string ViewTitle => ViewModel.Title;

		public override System.Uri PreviewUri => null;

		protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// ViewTitle is computed from ViewModel.Title, so a Title change must be re-raised
			// under the view's own property name for bindings to refresh.
			if (e.PropertyName == "Title")
			{
				NotifyPropertyChanged("ViewTitle");
			}
		}

		private void HandleItemsChanged(object sender, ItemsChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// The view may have no owning dock host, in which case the addition happens
				// without any highlight.
				DockHost dockHost = VelnoLin.Shell.Docking.DockHost.GetViewOwner(this);

				if (dockHost != null)
				{
					dockHost.HighlightDock(this);
				}
			}
		}

		private void Workspaces_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Selection changes that only remove items leave nothing to scroll to.
			if (e.AddedItems == null || e.AddedItems.Count < 1)
			{
				return;
			}

			//listbox always jumps to the start if a new item is added but keeps the right selection
			Workspaces.ScrollIntoView(e.AddedItems[0]);
		}
	}
}
