/*
 * Shows the current media workspace's current frame as a view model for the object browser widget.
 * The constructor subscribes to four workspace, session and frame change events, which all route
 * to Refresh on the UI thread, and then calls Refresh once itself. Refresh disposes the frame view
 * model it built last time, clears SelectedFrame and builds a new one through the factory when a
 * current frame exists. The widget model supplies Id, Model and IsEnabled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.MediaDisplay.Widgets.ObjectBrowser.MediaFrames;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Widget
{
    internal class ObjectBrowserWidgetViewModel : ViewModelBase, IWidgetViewModel
    {
        private readonly ObjectBrowserWidget _widgetModel;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly MediaFrameViewModelFactory _mediaFrameViewModelFactory;

        private ObjectBrowserMediaFrameViewModel _selectedFrame;

        public ObjectBrowserWidgetViewModel(ObjectBrowserWidget widgetModel, IOwsEventAggregator eventAggregator, IMediaSessionManager mediaSessionManager, IUIDispatcherContext uiDispatcher)
        {
            _widgetModel = widgetModel;

            Id = widgetModel.Id;
            _mediaSessionManager = mediaSessionManager;
            // The factory gets the same session manager and UI dispatcher, so the frame view
            // models it builds read from the same session.
            _mediaFrameViewModelFactory = new MediaFrameViewModelFactory(_mediaSessionManager, uiDispatcher);

            Category = new WidgetCategoryViewModel { DisplayName = string.Empty };
            PresentationSize = WidgetPresentationSize.Small;


            // The event payloads are ignored: each of these events triggers a full rebuild on the
            // UI thread.
            eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>().Subscribe(currentWorkSpace => Refresh(), OwsThreadOption.UIThread);
            eventAggregator.GetEvent<VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents.SessionEvents.CurrentMediaSessionChangedEvent>().Subscribe(currentWorkSpace => Refresh(), OwsThreadOption.UIThread);
            eventAggregator.GetEvent<CurrentMediaFrameChangedEvent>().Subscribe(currentWorkSpace => Refresh(), OwsThreadOption.UIThread);
            eventAggregator.GetEvent<SelectedMediaFramesChangedEvent>().Subscribe(currentWorkSpace => Refresh(), OwsThreadOption.UIThread);

            // This first call fills SelectedFrame before any event fires, so the widget shows the
            // current frame as soon as it is created.
            Refresh();
        }


        public IWidgetModel Model => _widgetModel;
        

        /// <summary>
        /// IsEnabled is evaluated on every read, against whatever context the widget model holds at
        /// that moment.
        /// </summary>
        public bool IsEnabled => _widgetModel.IsReadyForContext(_widgetModel.Context);
        public WidgetCategoryViewModel Category { get; }
        public WidgetPresentationSize PresentationSize { get; }

        public string Id { get; }

        private string _group;
        public string Group
        {
            get => _group;
            private set
            {
                _group = value;
            }
        }

        private bool _highLightWhenDisabled;
        public bool HighLightWhenDisabled
        {
            get => _highLightWhenDisabled;
            private set
            {
                _highLightWhenDisabled = value;
            }
        }


        public ObjectBrowserMediaFrameViewModel SelectedFrame
        {
            get => _selectedFrame;
            set
            {
                _selectedFrame = value;
                RaisePropertyChanged(nameof(SelectedFrame));
            }
        }

        private void Refresh()
        {
            // The previous view model is disposed before it is replaced, and the null assignment
            // raises PropertyChanged so bindings let go of it first. If there is no session or
            // workspace, SelectedFrame stays null.
            var currentShownFrame = SelectedFrame;
            currentShownFrame?.Dispose();

            SelectedFrame = null;

            var currentMediaWorkspace = _mediaSessionManager.CurrentMediaSession?.CurrentMediaWorkspace;
            if (currentMediaWorkspace != null)
            {
                // Frames are ordered by root creation time, with rootless frames first as
                // DateTime.MinValue, then by title, then by Guid. The first frame equal to the
                // workspace's CurrentMediaFrame is taken, which gives null if the current frame
                // isn't in MediaFrames.
                var mediaFrameModel = currentMediaWorkspace.MediaFrames.OrderBy(x => x.MediaRoot != null ? x.MediaRoot.CreationTimeStamp : DateTime.MinValue).ThenBy(x => x.GetTitle()).ThenBy(m => m.Guid).FirstOrDefault(x => currentMediaWorkspace.CurrentMediaFrame == x);
                if (mediaFrameModel != null)
                {
                    SelectedFrame = _mediaFrameViewModelFactory.ToViewModel(mediaFrameModel);
                }
                else
                {
                    SelectedFrame = null;
                }
            }
        }
    }
}
