/*
 * Code-behind for the object browser view, bound to the widget view model. A click on a list item
 * makes the selected frame stop annotation interaction, and a Delete press on a list item asks the
 * selected frame to remove the annotation tied to that item.
 */
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames.Annotations;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
	internal partial class ObjectBrowserWidgetView : IWidgetView
	{
		public ObjectBrowserWidgetView(IWidgetViewModel viewModel)
		{
			ViewModel = viewModel;
			// DataContext is assigned before InitializeComponent so that bindings created from the
			// markup see the view model from the start.
			DataContext = ViewModel;
			InitializeComponent();
		}

		public IWidgetViewModel ViewModel { get; set; }

		// ReSharper disable once UnusedMember.Local
		private void ClickEventHandler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			var viewModel = ViewModel as ObjectBrowserWidgetViewModel;
			var frame = viewModel?.SelectedFrame;

			frame?.DeactivateAnnotationInteraction();

			// Focusing the clicked item means a following Delete press arrives at KeyEventHandler
			// with that item as sender.
			Keyboard.Focus(sender as ListBoxItem);
		}

		// ReSharper disable once UnusedMember.Local
		private void KeyEventHandler(object sender, KeyEventArgs keyEventArgs)
		{
			// Only the key-down of Delete counts. Nothing happens if the sender is not a list
			// item, the view model is of another type, or no frame is selected.
			if (keyEventArgs.IsDown && keyEventArgs.Key == Key.Delete)
			{
				var listItem = sender as ListBoxItem;

				if (listItem != null)
				{
					var viewModel = ViewModel as ObjectBrowserWidgetViewModel;

					viewModel?.SelectedFrame?.RemoveSelectedAnnotationWithKeyboardFocus(listItem);
				}
			}
		}
	}
}
