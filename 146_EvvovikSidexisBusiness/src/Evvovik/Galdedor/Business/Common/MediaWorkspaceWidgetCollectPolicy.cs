/*
 * Recollects toolbar widgets when the current session, workspace, media frame or frame selection
 * changes, or when a refresh event arrives, and notifies a callback when the widget set needs
 * updating. Every event handler funnels into RecollectAllWidgets, which fills in a missing
 * workspace or frame from the session manager and goes on only when the workspace is a
 * TResponsibleWorkspace. It asks the widget catalog for widgets of the session, frame, interaction
 * host and workspace, and UpdateRequired compares each widget's context hash with a per-type
 * record to decide whether to invoke the callback. That record persists across events and is
 * emptied only by a refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Events.CollectWidgetEvents;
using VelnoLin.Shell.Widgets.Widget;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using IWidgetCatalog = VelnoLin.Shell.Widgets.Contracts.IWidgetCatalog;
using IRegistrationCategory = VelnoLin.Shell.Widgets.Contracts.IRegistrationCategory;

namespace Evvovik.Sidexis.Business.Common
{
	public abstract partial class MediaWorkspaceWidgetCollectPolicy<TResponsibleWorkspace> : IWidgetCollectPolicy
		where TResponsibleWorkspace : class, IMediaWorkspaceModel
	{
		private readonly IOwsEventAggregator _eventAggregator;
		private readonly IMediaSessionManager _mediaSessionManager;
		/// <summary>
		/// Maps each widget type to the hash of its last recorded context; an absent key and a
		/// stored zero both read as "nothing recorded".
		/// </summary>
		private readonly IDictionary<Type, int> _widgetContextChangeMonitor;
		private readonly IWidgetCatalog _widgetCatalog;
		private readonly IEnumerable<IRegistrationCategory> _supportedToolbars;
		private Action<IEnumerable<IWidgetModel>, bool> _updateWidgetRequiredCallback;

		public Action<IEnumerable<IWidgetModel>, bool> UpdateWidgetRequiredCallback
		{
			get { return _updateWidgetRequiredCallback; }
			set { _updateWidgetRequiredCallback = value; }
		}

		protected MediaWorkspaceWidgetCollectPolicy(IEnumerable<IRegistrationCategory> supportedToolbars, IOwsEventAggregator eventAggregator,
			IWidgetCatalog widgetCatalog, IMediaSessionManager mediaSessionManager)
		{
			_supportedToolbars = supportedToolbars;
			_mediaSessionManager = mediaSessionManager;
			_eventAggregator = eventAggregator;
			_widgetCatalog = widgetCatalog;
			_widgetContextChangeMonitor = new Dictionary<Type, int>();

			// Handlers run on the publisher's thread, so recollection happens synchronously inside
			// whatever code raises the event.
			_eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>().Subscribe(OnCurrentWorkspaceChanged, OwsThreadOption.PublisherThread);
			_eventAggregator.GetEvent<VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents.SessionEvents.CurrentMediaSessionChangedEvent>().Subscribe(OnCurrentMediaSessionChanged, OwsThreadOption.PublisherThread);
			_eventAggregator.GetEvent<CurrentMediaFrameChangedEvent>().Subscribe(OnCurrentMediaFrameChanged, OwsThreadOption.PublisherThread);
			_eventAggregator.GetEvent<SelectedMediaFramesChangedEvent>().Subscribe(OnSelectedMediaFramesChanged, OwsThreadOption.PublisherThread);
			_eventAggregator.GetEvent<RefreshCollectWidgets>().Subscribe(OnRefreshCollectWidgets, OwsThreadOption.PublisherThread);
		}

		private void RecollectAllWidgets(IMediaWorkspaceModel mediaWorkspaceModel, IMediaFrameModel mediaFrameModel, bool forceClearMonitor = false)
		{
			var currentMediaSession = _mediaSessionManager.GetValueOrDefault(x => x.CurrentMediaSession, null);

			// Falls back along session, workspace, frame; each step yields null when the step
			// before it is null.
			mediaFrameModel = mediaFrameModel ?? _mediaSessionManager.GetValueOrDefault(x => x.CurrentMediaSession, null)
				.GetValueOrDefault(x => x.CurrentMediaWorkspace, null)
				.GetValueOrDefault(x => x.CurrentMediaFrame, null);

			mediaWorkspaceModel = mediaWorkspaceModel ?? currentMediaSession.GetValueOrDefault(x => x.CurrentMediaWorkspace, null);

			// Clearing happens before the responsibility check, so a refresh empties the record
			// even when this policy then collects nothing.
			ClearWidgetContextMonitorIfRequired(forceClearMonitor);

			//only the responsible workspace collects widgets
			if (!(mediaWorkspaceModel is TResponsibleWorkspace))
			{
				return;
			}

			var widgetList = new List<IWidgetModel>();

			// The callback receives widgets in this order: session, frame, interaction host, then
			// workspace.
			widgetList.AddRange(GetWidgets(currentMediaSession));

			widgetList.AddRange(GetWidgets(mediaFrameModel));

			widgetList.AddRange(GetWidgets(mediaWorkspaceModel as IInteractionHost));

			// Workspace widgets are kept only if one of their acceptable context types matches the
			// actual workspace instance.
			widgetList.AddRange(GetWidgets(mediaWorkspaceModel).Where(widgetModel => widgetModel.AcceptableContextTypes.Any(type => type.IsInstanceOfType(mediaWorkspaceModel))));

			UpdateWidgetsIfRequired(widgetList);
		}

		private IEnumerable<IWidgetModel> GetWidgets<TContext>(TContext context)
		{
			// ToList materializes the catalog result so later enumeration does not query the
			// catalog again.
			return _widgetCatalog.Get(context, Filter<TContext>).ToList();
		}

		private void UpdateWidgetsIfRequired(List<IWidgetModel> allPossibleWidgets)
		{
			if (UpdateRequired(allPossibleWidgets))
			{
				// The whole collected list is passed, not just the widgets whose context changed.
				_updateWidgetRequiredCallback.InvokeIfNotNull(allPossibleWidgets, true);
			}
		}

		private void ClearWidgetContextMonitorIfRequired(bool forceClearMonitor)
		{
			if (forceClearMonitor)
			{
				_widgetContextChangeMonitor.Clear();
			}
		}

		private bool UpdateRequired(IEnumerable<IWidgetModel> availableWidgets)
		{
			var result = false;

			foreach (var widget in availableWidgets)
			{
				var widgetType = widget.GetType();

				// A MediaFrameInfoWidget forces an update and ends the loop at once, so widgets
				// after it in the list get no record update this round.
				if (widgetType == typeof(MediaFrameInfoWidget))
				{
					return true;
				}
				var widgetContextHashCode = GetContextHashCode(widget);
				_widgetContextChangeMonitor.TryGetValue(widgetType, out var beforeUpdateWidgetContextHashCode);

				// Example: first pass, stored 0 and hash 42, so update and store 42; next pass
				// with 42, no change; then hash 17, update and store 17. A null context hashes to
				// 0, is never stored, and so triggers an update on every pass.
				if (beforeUpdateWidgetContextHashCode == 0 || widgetContextHashCode != beforeUpdateWidgetContextHashCode)
				{
					if (widgetContextHashCode != 0)
					{
						_widgetContextChangeMonitor[widgetType] = widgetContextHashCode;
					}
					result = true;
				}
			}

			return result;
		}

		private int GetContextHashCode(IWidgetModel widget)
		{
			// Reads the Context property by reflection on the widget's runtime type; a null
			// context yields 0.
			return widget.GetType().GetProperty(PropertyExtensions.GetPropertyName((IWidgetModel<object> widgetModel) => widgetModel.Context)).GetValue(widget, null).GetValueOrDefault(x => x.GetHashCode(), 0);
		}

		void OnCurrentWorkspaceChanged(CurrentMediaWorkspaceChangedEventArgs context)
		{
			RecollectAllWidgets(context.NewValue, null);
		}

		void OnCurrentMediaSessionChanged(CurrentMediaSessionChangedEventArgs context)
		{
			// A null session gives a null workspace, which RecollectAllWidgets then replaces with
			// the current session's workspace.
			RecollectAllWidgets(context.NewValue.GetValueOrDefault(x => x.CurrentMediaWorkspace, null), null);
		}

		void OnCurrentMediaFrameChanged(CurrentMediaFrameChangedEventArgs context)
		{
			// The frame comes from the event; the workspace is taken from the current session.
			RecollectAllWidgets(null, context.NewValue);
		}

		void OnSelectedMediaFramesChanged(OwsValueEventArgs<IMediaWorkspaceModel> context)
		{
			RecollectAllWidgets(context.Value, null);
		}

		void OnRefreshCollectWidgets(object nothing)
		{
			// Forcing the clear makes every widget with a non-null context count as changed.
			RecollectAllWidgets(null, null, true);
		}
	}
}
