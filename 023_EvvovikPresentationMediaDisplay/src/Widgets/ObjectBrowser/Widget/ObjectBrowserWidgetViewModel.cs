/*
 * Keeps the object browser's selected frame in step with the media session. On construction, and
 * whenever the current workspace, session or frame changes or the frame selection changes, it
 * disposes the old frame view model and builds a new one for the workspace's current frame. Widget
 * metadata comes from the widget model and fixed values. Frame view models are made by a
 * MediaFrameViewModelFactory that this instance creates and owns.
 */
using System;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.MediaDisplay.Widgets;
using Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames;
using Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames.Annotations;
using MediaDisplayEvents = VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
	internal class ObjectBrowserWidgetViewModel : ViewModelBase, IWidgetViewModel
	{
		private readonly ObjectBrowserWidget _widgetModel;
		private readonly IMediaSessionManager _mediaSessionManager;
		private readonly IWidgetCategoryViewModelFactory _widgetCategoryViewModelFactory;
		private readonly MediaFrameViewModelFactory _mediaFrameViewModelFactory;

		private ObjectBrowserMediaFrameViewModel _selectedFrame;

		public ObjectBrowserWidgetViewModel(ObjectBrowserWidget widgetModel, IOwsEventAggregator eventAggregator,
			IMediaSessionManager mediaSessionManager, IWidgetCategoryViewModelFactory widgetCategoryViewModelFactory, IUIDispatcherContext uiDispatcher)
		{
			Id = widgetModel.Id;
			_widgetModel = widgetModel;
			_mediaSessionManager = mediaSessionManager;
			_widgetCategoryViewModelFactory = widgetCategoryViewModelFactory;

			// The frame factory is built here from the session manager and UI dispatcher instead
			// of being injected.
			_mediaFrameViewModelFactory = new MediaFrameViewModelFactory(_mediaSessionManager, uiDispatcher);

			Category = _widgetCategoryViewModelFactory.Create(WidgetCategories.Quantification, string.Empty);
			PresentationSize = WidgetPresentationSize.Large;
			// All four events trigger the same full Refresh. Delivery is on the UI thread because
			// Refresh replaces SelectedFrame and raises property change notification.
			eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaWorkspaceChangedEvent>().Subscribe(c => Refresh(), OwsThreadOption.UIThread);
			eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaSessionChangedEvent>().Subscribe(c => Refresh(), OwsThreadOption.UIThread);
			eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaFrameChangedEvent>().Subscribe(c => Refresh(), OwsThreadOption.UIThread);
			eventAggregator.GetEvent<MediaDisplayEvents.SelectedMediaFramesChangedEvent>().Subscribe(c => Refresh(), OwsThreadOption.UIThread);

			// This first Refresh fills SelectedFrame from whatever is current at construction,
			// before any event arrives.
			Refresh();
		}

		public ICommand RemoveSelectedMeasurementCommand { get; }

		public IWidgetModel Model => _widgetModel;

		/// <summary>
		/// This is evaluated on every read against the widget's current context, so it reflects
		/// context changes without notification.
		/// </summary>
		public bool IsEnabled => _widgetModel.IsReadyForContext(_widgetModel.Context);

		public WidgetCategoryViewModel Category { get; }

		public WidgetPresentationSize PresentationSize { get; }

		public string Id { get; }

		public string Group { get; private set; }

		public bool HighLightWhenDisabled { get; private set; }

		public ObjectBrowserMediaFrameViewModel SelectedFrame
		{
			get { return _selectedFrame; }
			set
			{
				// Change notification is raised on every set, including when the same value or
				// null is assigned.
				_selectedFrame = value;
				RaisePropertyChanged(() => SelectedFrame);
			}
		}

		private void Refresh()
		{
			// The previous frame view model is disposed before it is replaced, even when no new
			// frame follows. This means at most one frame view model from this instance is alive.
			SelectedFrame?.Dispose();
			SelectedFrame = null;

			var mediaWorkspaceModel = _mediaSessionManager.CurrentMediaSession?.CurrentMediaWorkspace;

			// With no current session or no workspace, SelectedFrame stays null.
			if (mediaWorkspaceModel == null)
			{
				return;
			}

			// Frames are sorted by the root's creation time, with rootless frames first as
			// DateTime.MinValue, then by title, then by Guid. The result is the frame equal to
			// CurrentMediaFrame, or null if that frame is not in MediaFrames.
			var currentFrameModel = mediaWorkspaceModel.MediaFrames
				.OrderBy(mediaFrameModel => mediaFrameModel.MediaRoot == null
					? DateTime.MinValue
					: mediaFrameModel.MediaRoot.CreationTimeStamp)
				.ThenBy(mediaFrameModel => mediaFrameModel.GetTitle())
				.ThenBy(mediaFrameModel => mediaFrameModel.Guid)
				.FirstOrDefault(x => mediaWorkspaceModel.CurrentMediaFrame == x);

			ObjectBrowserMediaFrameViewModel frameViewModel = null;

			if (currentFrameModel != null)
			{
				frameViewModel = _mediaFrameViewModelFactory.ToViewModel(currentFrameModel);
			}

			SelectedFrame = frameViewModel;
		}
	}
}
