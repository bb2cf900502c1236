using System;
using System.Collections.Generic;
using System.Windows.Input;
using VelnoLin.Infrastructure.Core.Weak;
using log4net;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This class is responsible for the handling of input events. It contains
    /// a tree of <c>Interactor</c>s and passes incoming events down the tree,
    /// either top-down or first to the topmost leaf interactors and then
    /// bottom-up.
    /// </summary>
    public partial class InteractionController : InteractorGroup
    {
        #region Fields

        #region Static

        private static readonly ILog SLogger = LogManager.GetLogger(typeof(InteractionController));
        private static int _sEventCounter;

        #endregion

        #region Propriety Related

        private readonly List<InputEvent> _inputEventsList;
        private readonly Dictionary<int, List<TouchEvent>> _touchEventDict;
        #endregion

        #region Events
        private readonly WeakEventHandler _prioritiesUpdatedHandler;
        private readonly WeakEventHandler _sharedInteractionContextChangedHandler;
        private readonly WeakEventHandler<RenderingStateChangingEventArgs> _renderingStateChangingHandler;
        #endregion

        #region Caching

        protected Interactor MCachedInteractor;

        #endregion

        #region Other

        private readonly Cursor _defaultCursor;

        private Func<Cursor> _mCursor;
        private SharedInteractionContext _mInteractionContext;
        private InteractorResponse _mResponse;
        private bool _disposed;

        #endregion

        #endregion

        /// <summary>
        /// The root interactor group of <paramref name="scene"/>. It re-sorts its interactors when
        /// the interactor priorities change and works off the queued input events whenever the
        /// render engine changes its rendering state.
        /// </summary>
        public InteractionController(Scene scene)
            : base(new PriorityInfo(0.0), scene)
        {
            _inputEventsList = new List<InputEvent>();
            _touchEventDict = new Dictionary<int, List<TouchEvent>>();
            _prioritiesUpdatedHandler = new WeakEventHandler(Interactors_PrioritiesUpdatedEvent);
            _sharedInteractionContextChangedHandler = new WeakEventHandler(InteractionContext_InteractionContextChanged);
            _renderingStateChangingHandler = new WeakEventHandler<RenderingStateChangingEventArgs>(RenderEngine_RenderingStateChanging);
            Priorities.Interactors.PrioritiesUpdatedEvent += _prioritiesUpdatedHandler;
            RenderEngine.RenderingStateChanging += _renderingStateChangingHandler;
        }

        #region Properties

        /// <summary>
        /// Device providing input events.
        /// </summary>
        public IInteractionDevice InteractionDevice { get; set; }

        /// <summary>
        /// The current interaction context of this <c>InteractionController</c>.
        /// </summary>
        public SharedInteractionContext Context
        {
            get { return _mInteractionContext; }
            set
            {
                // Unsubscribes from the old context first so that swapping contexts never leaves a
                // stale handler; a non-null new context is applied to all leaves at once.
                if (_mInteractionContext != null)
                {
                    _mInteractionContext.InteractionContextChanged -= _sharedInteractionContextChangedHandler;
                }
                _mInteractionContext = value;
                if (_mInteractionContext != null)
                {
                    _mInteractionContext.InteractionContextChanged += _sharedInteractionContextChangedHandler;
                    SetInteractionContext(_mInteractionContext.Current);
                }
            }
        }

        protected static ILog Log
        {
            get { return SLogger; }
        }
        #endregion

        /// <summary>
        /// First filters and then queueds an incoming input event for delayed execution.
        /// </summary>
        /// <param name="e">The event to be queued</param>
        /// <param name="responsibleInteractorFound">True, if input event was delegated responsible.</param>
        public void FilterAndQueueEvent(InputEvent e, out bool responsibleInteractorFound)
        {
            // Setting time stamp.
            e.TimeStamp = _sEventCounter++;

            responsibleInteractorFound = false;

            // With filtering off the event is dispatched at once on the caller's thread and
            // nothing is queued; otherwise responsibleInteractorFound stays false because dispatch
            // happens later.
            if (!RenderEngine.FilterInputEvents)
            {
                ProcessEvent(e, out responsibleInteractorFound);
                return;
            }

            TouchEvent t;
            Dictionary<int, List<TouchEvent>> dict;
            List<InputEvent> lst;

            if (e is TouchEvent)
            {
                t = (TouchEvent)e;

                lock (dict = _touchEventDict)
                {
                    // The per-id list is created under the same lock that guards draining.
                    if (!_touchEventDict.ContainsKey(t.Id))
                    {
                        _touchEventDict[t.Id] = new List<TouchEvent>();
                    }

                    // If the last event is a move, replace it.
                    if (t.Action == TouchEvent.TouchAction.Move)
                    {
                        int i;

                        i = _touchEventDict[t.Id].Count - 1;
                        if (i >= 0 && _touchEventDict[t.Id][i].Action == TouchEvent.TouchAction.Move)
                        {
                            // Coalesces touch moves per touch id: a run of consecutive Move events
                            // keeps only the newest, so a burst of moves queued between frames is
                            // dispatched as one. Down, Up and other actions are always appended so
                            // none is lost.
                            _touchEventDict[t.Id][i] = t;
                        }
                        else
                        {
                            _touchEventDict[t.Id].Add(t);
                        }
                    }
                    else
                    {
                        _touchEventDict[t.Id].Add(t);
                    }
                }
                // Touch events go only to the touch dictionary and never into the general input
                // list.
                return;
            }

            MouseEvent me;

            lock (lst = _inputEventsList)
            {
                me = e as MouseEvent;

                if (me != null && me.Type == MouseEventType.Move)
                {
                    int i;

                    i = _inputEventsList.Count - 1;
                    // If the last event is a MouseMove, replace it.
                    if (i >= 0 && _inputEventsList[i] is MouseEvent && ((MouseEvent)_inputEventsList[i]).Type == MouseEventType.Move)
                    {
                        _inputEventsList[i] = me;
                    }
                    else
                    {
                        _inputEventsList.Add(e);
                    }
                }
                else
                {
                    _inputEventsList.Add(e);
                }
            }
        }

        internal void AsyncInvoke(Delegate d)
        {
            InteractionDevice.AsyncInvoke(d);
        }

        /// <summary>
        /// Updates the current <c>InteractionContext</c> of the entire
        /// application. Sets the updated content.
        /// </summary>
        internal void UpdateInteractionContext()
        {
            // Requires Context to be set; a null context throws here and in
            // SetCurrentInteractionContextForInteractor.
            SetInteractionContext(_mInteractionContext.Current);
        }

        /// <summary>
        /// Sets the context of the given node to the current context.
        /// </summary>
        /// <param name="interactor">The node to which the context is set.</param>
        internal void SetCurrentInteractionContextForInteractor(Interactor interactor)
        {
            interactor.SetInteractionContextInternal(_mInteractionContext.Current);
        }

        /// <summary>
        /// Releases all resources associated with this object.
        /// </summary>
        /// <param name="disposing">True, if managed resources are to be released.</param>
        protected override void Dispose(bool disposing)
        {
            // Dispose is idempotent; repeated calls do nothing.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Priorities.Interactors.PrioritiesUpdatedEvent -= _prioritiesUpdatedHandler;

                if (Context != null)
                {
                    Context.InteractionContextChanged -= _sharedInteractionContextChangedHandler;
                    // Assigning null through the property also runs its unsubscribe path; the
                    // explicit removal above just runs first.
                    Context = null;
                }

                RenderEngine.RenderingStateChanging -= _renderingStateChangingHandler;
            }

            _disposed = true;
        }

        /// <summary>
        /// Processes the elements of the input event list.
        /// </summary>
        private void RenderEngine_RenderingStateChanging(object sender, RenderingStateChangingEventArgs e)
        {
            // While the scene is already processing events the queue is left alone, so the list is
            // not drained re-entrantly.
            if (MyScene.Rendering.IsProcessingEvents)
            {
                return;
            }

            ProcessEventList();
        }

        /// <summary>
        /// Takes all queued mouse, key and touch events out of the queues and dispatches them in
        /// the order they arrived (by time stamp), flagging the scene's rendering as busy with
        /// events meanwhile.
        /// </summary>
        private void ProcessEventList()
        {
            var events = new List<InputEvent>();
            lock (_inputEventsList)
            {
                events.AddRange(_inputEventsList);
                _inputEventsList.Clear();
            }

            lock (_touchEventDict)
            {
                foreach (var touchEvents in _touchEventDict.Values)
                {
                    events.AddRange(touchEvents);
                    touchEvents.Clear();
                }
            }

            if (events.Count == 0)
            {
                return;
            }

            events.Sort((a, b) => a.TimeStamp.CompareTo(b.TimeStamp));

            var rendering = MyScene.Rendering;
            rendering.IsProcessingEvents = true;
            try
            {
                foreach (var e in events)
                {
                    ProcessEvent(e, out _);
                }
            }
            finally
            {
                rendering.IsProcessingEvents = false;
            }
        }

        private void ProcessEvent(InputEvent e, out bool responsibleInteractorFound)
        {
            Interactor cachedInteractor;

            _mResponse = InteractorResponse.NoInterest;
            responsibleInteractorFound = false;
            _mCursor = null;

            if (e == null)
            {
                return;
            }

            // The cached interactor gets the event first.
            cachedInteractor = MCachedInteractor;

            if (cachedInteractor != null)
            {
                cachedInteractor.ProcessEvent(e);

                if (cachedInteractor.Response == InteractorResponse.Responsible)
                {
                    responsibleInteractorFound = true;
                    _mResponse = InteractorResponse.Responsible;
                    _mCursor = cachedInteractor.Cursor;
                    InteractionDevice.ChangeCursor(_mCursor != null ? _mCursor() : null);
                    return;
                }

                // The cached interactor gave up responsibility, so the cache is cleared and any
                // mouse capture held for it is released before the other leaves are asked.
                MCachedInteractor = null;

                if (InteractionDevice.HasMouseCapture())
                {
                    InteractionDevice.ReleaseMouseCapture();
                }
            }

            List<Interactor> nodesList;

            nodesList = this.GetSortedFlatListOfLeaves<Interactor>();
            nodesList.Sort();

            foreach (var interactor in nodesList)
            {
                // The former cached interactor already saw this event above, so it is not asked
                // twice.
                if (interactor == cachedInteractor)
                {
                    continue;
                }

                interactor.ProcessEvent(e);

                if (interactor.Response == InteractorResponse.NoInterest)
                {
                    continue;
                }

                _mCursor = interactor.Cursor;
                _mResponse = interactor.Response;

                // CursorChange stops the search and sets the cursor, but it does not cache the
                // interactor or report responsibility.
                if (interactor.Response == InteractorResponse.CursorChange)
                {
                    break;
                }

                if (interactor.Response == InteractorResponse.Responsible)
                {
                    MCachedInteractor = interactor;
                    responsibleInteractorFound = true;
                    break;
                }
            }

            // When no leaf shows interest, _mCursor is still null, so the device is told to use a
            // null cursor.
            InteractionDevice.ChangeCursor(_mCursor != null ? _mCursor() : null);
        }

        private void Interactors_PrioritiesUpdatedEvent(object sender, EventArgs e)
        {
            // Re-sorts the interactor tree whenever priorities change so the dispatch order
            // follows the new priorities.
            this.SortInteractors();
        }

        private void SetInteractionContext(InteractionContext context)
        {
            _mResponse = InteractorResponse.NoInterest;
            // Starts from the default cursor, so the default is kept when no leaf changes the
            // cursor.
            _mCursor = () => _defaultCursor;

            foreach (Interactor node in this.GetFlatListOfLeaves<Interactor>())
            {
                node.SetInteractionContextInternal(context);
                // Every leaf still gets the new context after a Responsible one is found; only the
                // cursor choice stops there. A CursorChange response counts only while nothing
                // better has been seen, and Responsible overrides it.
                if (_mResponse == InteractorResponse.Responsible)
                {
                    continue;
                }

                if ((node.Response == InteractorResponse.CursorChange && _mResponse == InteractorResponse.NoInterest) ||
                    node.Response == InteractorResponse.Responsible)
                {
                    _mResponse = node.Response;
                    _mCursor = node.Cursor;
                }
            }

            var device = InteractionDevice;
            // The context can be set before a device is assigned, so the cursor update is skipped
            // when there is none.
            if (device == null)
            {
                return;
            }
            device.ChangeCursor(_mCursor != null ? _mCursor() : null);
        }

        private void InteractionContext_InteractionContextChanged(object sender, EventArgs e)
        {
            SetInteractionContext(Context.Current);
        }
    }
}
