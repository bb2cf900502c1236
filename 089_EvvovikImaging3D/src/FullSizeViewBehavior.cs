/*
 * A WPF behavior that moves a target control between its original ResizableGrid parent and a
 * full-size area when the layout view model raises maximize or reset events. On load it subscribes
 * to the view model found in the associated element's DataContext. If the workspace already
 * reports the target's frame as maximized, it also schedules maximizing at background priority.
 * Unload, detach and a DataContext change each remove these subscriptions, and every move queues a
 * background pass that adapts all media frames.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Evvovik.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Imaging3D
{
	public class FullSizeViewBehavior : Behavior<FrameworkElement>
	{
		public static readonly DependencyProperty MainGridProperty =
			DependencyProperty.Register("MainGrid", typeof (ResizableGrid), typeof (FullSizeViewBehavior), new UIPropertyMetadata(null));

		public static readonly DependencyProperty FullSizeContentPresenterProperty =
			DependencyProperty.Register("FullSizeContentControl", typeof (ContentControl), typeof (FullSizeViewBehavior), new UIPropertyMetadata(null));

		public static readonly DependencyProperty FullSizeItemsGridProperty =
			DependencyProperty.Register("FullSizeItemsGrid", typeof (Panel), typeof (FullSizeViewBehavior), new UIPropertyMetadata(null));

		/// <summary>
		/// The callback casts the new value and reads its Parent as a ResizableGrid, so the target
		/// must already sit in such a grid when assigned.
		/// </summary>
		public static readonly DependencyProperty TargetControlProperty =
			DependencyProperty.Register("TargetControl", typeof (FrameworkElement), typeof (FullSizeViewBehavior),
				new UIPropertyMetadata(null, (target, args) => PropertyChangedCallback(target, args.OldValue, args.NewValue)));

		/// <summary>
		/// Grid the target is put back into on reset; it is only set from the TargetControl
		/// callback.
		/// </summary>
		private ResizableGrid _parent;

		private static void PropertyChangedCallback(object behavior, object oldTargetControl, object newTargetControl)
		{
			((FullSizeViewBehavior)behavior)._parent = (ResizableGrid)((FrameworkElement)newTargetControl).Parent;
		}

		public FrameworkElement TargetControl
		{
			get { return (FrameworkElement) GetValue(TargetControlProperty); }
			set { SetValue(TargetControlProperty, value); }
		}

		public Panel FullSizeItemsGrid
		{
			get { return (Panel) GetValue(FullSizeItemsGridProperty); }
			set { SetValue(FullSizeItemsGridProperty, value); }
		}

		public ResizableGrid MainGrid
		{
			get { return (ResizableGrid) GetValue(MainGridProperty); }
			set { SetValue(MainGridProperty, value); }
		}

		public ContentControl FullSizeContentControl
		{
			get { return (ContentControl) GetValue(FullSizeContentPresenterProperty); }
			set { SetValue(FullSizeContentPresenterProperty, value); }
		}

		private IImaging3DWorkspace Workspace
		{
			// Walks up the visual tree from AssociatedObject to the enclosing
			// Imaging3DWorkspaceView and casts its view model to reach the workspace model.
			get { return ((ViewModelBase<IImaging3DWorkspace>)VisualTreeTools.FindParent<Imaging3DWorkspaceView>(AssociatedObject).ViewModel).Model; }
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Loaded += AssociatedObjectLoaded;
			AssociatedObject.Unloaded += AssociatedObjectUnLoaded;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			CleanUp();
		}

		private void AssociatedObjectLoaded(object sender, RoutedEventArgs eventArgs)
		{
			try
			{
				var vm = AssociatedObject.DataContext as IImaging3DLayoutViewModel;
				if (vm != null)
				{
					vm.MaximizeViewRequested += OnMaximizeViewRequested;
					vm.MaximizeViewResetRequested += OnMaximizeViewResetRequested;
					// Reference comparison of models: a view reloaded while its frame is still
					// maximized is restored to full size.
					if (((IMaximizableFrameHost)Workspace).MaximizedFrame == ((IMediaFrameViewModel)TargetControl.DataContext).Model)
					{
						// Background priority lets pending load and layout work finish before the
						// control is moved.
						var dispatcher = Dispatcher;
						if (dispatcher != null)
							dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(MakeFullSizeView));
					}
				}
				// Removing before adding keeps a single handler when Loaded fires more than once.
				AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
				AssociatedObject.DataContextChanged += AssociatedObjectOnDataContextChanged;
			}
			catch (NullReferenceException e)
			{
				// Any null along the chain of casts and lookups above ends the load handling here
				// with a logged warning instead of an exception.
				LoggerService.GetInstance()
							.GetLogger(typeof (FullSizeViewBehavior))
							.Warn("AssociatedObject was null. " + e.StackTrace);
			}
		}

		private void AssociatedObjectUnLoaded(object sender, RoutedEventArgs eventArgs)
		{
			CleanUp();
		}

		private void CleanUp()
		{
			// Only the current view model is unsubscribed here; handlers left on a previous one
			// are removed in the DataContextChanged handler.
			AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
			var vm = AssociatedObject.DataContext as IImaging3DLayoutViewModel;
			if (vm == null)
				return;
			vm.MaximizeViewResetRequested -= OnMaximizeViewResetRequested;
			vm.MaximizeViewRequested -= OnMaximizeViewRequested;
		}

		private void AssociatedObjectOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			// Subscribing to the new view model is left to the next Loaded event.
			var vm = dependencyPropertyChangedEventArgs.OldValue as IImaging3DLayoutViewModel;
			if (vm != null)
			{
				vm.MaximizeViewRequested -= OnMaximizeViewRequested;
				vm.MaximizeViewResetRequested -= OnMaximizeViewResetRequested;
			}
		}


		private void OnMaximizeViewResetRequested(object sender, EventArgs eventArgs)
		{
			// The target may sit either in the full-size ContentControl or in the items panel, so
			// it is detached from whichever holds it before being re-added, as an element can have
			// only one parent.
			if (FullSizeContentControl.Content == TargetControl)
				FullSizeContentControl.Content = null;
			else
				FullSizeItemsGrid.Children.Remove(TargetControl);
			// Add appends, so the target ends up last among the grid's children rather than at its
			// former position.
			_parent.Children.Add(TargetControl);
			var dispatcher = Dispatcher;
			if (dispatcher == null)
				return;
			dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(AdaptFrames));
		}

		private void OnMaximizeViewRequested(object sender, EventArgs eventArgs)
		{
			IImaging3DLayoutViewModel vm = AssociatedObject?.DataContext as IImaging3DLayoutViewModel;
			// Every behavior bound to this view model receives the event; only the one whose
			// target's DataContext is the current media frame maximizes.
			if (vm != null && vm.CurrentMediaFrame == TargetControl.DataContext)
			{
				MakeFullSizeView();
			}
		}

		private void AdaptFrames()
		{
			IImaging3DLayoutViewModel vm = AssociatedObject?.DataContext as IImaging3DLayoutViewModel;
			if (vm != null)
			{
				// The same MaximizedViewReset mode is used after both maximizing and resetting.
				foreach (var frame in vm.MediaFrames)
					frame.Model.Adapt(FrameAdaptMode.MaximizedViewReset);
			}
		}

		private void MakeFullSizeView()
		{
			// The helper gets the target, both full-size containers and the main grid; frames are
			// adapted only afterwards, in a queued background call.
			MaximizedViewHelper.MaximizeView(TargetControl, FullSizeContentControl, FullSizeItemsGrid, MainGrid);

			var dispatcher = Dispatcher;
			if (dispatcher == null)
				return;
			dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(AdaptFrames));
		}
	}
}
