/*
 * Base for scene interactors whose behaviour is a state machine of InteractionStates. Subclasses
 * build states with CreateState, link them with CreateTransition and register a start state per
 * interaction context with SetInitialState. SetInteractionContextInternal then chooses that start
 * state, and ProcessEvent feeds input to the machine, whose current state supplies Cursor and
 * Response. UpdateScenesInTwoPhases redraws this interactor's scene at once and the other visible
 * scenes either immediately or after a one-shot timer.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Infrastructure.Core.Weak;

namespace Evvovik.Quatato.Visualization
{
    public abstract class Interactor : InteractorBase
    {
        private readonly StateMachine<InteractionState> _mStateMachine;

        /// <summary>
        /// Start state per context; a context with no entry leaves the machine with no initial
        /// state.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<InteractionContext, InteractionState>
            _mMapContextToStates;

        /// <summary>
        /// Created once in the constructor, so the handler subscribed to the timer is always this
        /// same instance.
        /// </summary>
        private readonly WeakEventHandler<ElapsedEventArgs> _timerElapsedHandler;

        /// <summary>
        /// Prevents subscribing the handler again when StartDelayedUpdateTimer runs repeatedly on
        /// the same timer.
        /// </summary>
        private bool _timerHandlerInstalled = false;

        /// <summary>
        /// Delay in milliseconds before affected scenes are redrawn; zero, the default, or any
        /// negative value means they are redrawn immediately.
        /// </summary>
        protected int _delayedUpdateTime = 0;

        private Timer _timer;

        protected internal Func<Cursor> Cursor
        {
            get
            {
                // With no current state the arrow cursor is used, matching a new
                // InteractionState's default.
                return StateMachine.CurrentState == null ? () => System.Windows.Input.Cursors.Arrow : StateMachine.CurrentState.Cursor;
            }
        }

        protected internal InteractorResponse Response
        {
            // Without a current state the interactor reports NoInterest.
            get { return StateMachine.CurrentState != null ? StateMachine.CurrentState.Response : InteractorResponse.NoInterest; }
        }

        protected StateMachine<InteractionState> StateMachine
        {
            get { return _mStateMachine; }
        }

        protected bool IsMouseCaptured
        {
            get
            {
                return MyScene.Interaction.InteractionDevice.HasMouseCapture();
            }
        }

        protected Interactor(PriorityInfo priority, Scene scene)
            : base(priority, scene)
        {
            _mStateMachine = new StateMachine<InteractionState>();
            _mMapContextToStates = new System.Collections.Generic.Dictionary<InteractionContext, InteractionState>();
            _timerElapsedHandler = new WeakEventHandler<ElapsedEventArgs>(TimerElapsed);
        }

        /// <summary>
        /// Hands each input event straight to the state machine; Cursor and Response read
        /// afterwards reflect whatever state it ends in.
        /// </summary>
        public virtual void ProcessEvent(InputEvent e)
        {
            _mStateMachine.ProcessEvent(e);
        }

        protected void CaptureMouse()
        {
            MyScene.Interaction.InteractionDevice.CaptureMouse();
        }

        protected InteractionState CreateState(Func<Cursor> cursor, InteractorResponse response, string description)
        {
            InteractionState state = StateMachine.CreateState();
            state.Cursor = cursor;
            state.Response = response;
            state.Description = description;

            return state;
        }

        protected InteractionState CreateState(Cursor cursor, InteractorResponse response, string description)
        {
            InteractionState state = StateMachine.CreateState();
            // Wraps the fixed cursor in a factory so both overloads store the cursor in the same
            // form.
            state.Cursor = () => cursor;
            state.Response = response;
            state.Description = description;

            return state;
        }

        protected InteractionState CreateState(Cursor cursor, InteractorResponse response)
        {
            // Builds a description from the cursor text and the response; for example, a null
            // cursor with response NoInterest gives "_NoInterest".
            string description = (cursor == null ? "" : cursor.ToString()) + "_" + response.ToString();
            return CreateState(cursor, response, description);
        }

        protected void CreateTransition<TEvent>(InteractionState start, InteractionState end, Func<TEvent, bool> canExecute, Action<TEvent> handler)
            where TEvent : InputEvent
        {
            StateMachine.CreateTransition(start, end, canExecute, handler);
        }

        protected void ReleaseMouseCapture()
        {
            MyScene.Interaction.InteractionDevice.ReleaseMouseCapture();
        }

        /// <summary>
        /// Replaces any earlier start state for the same context, so the last registration wins.
        /// </summary>
        protected void SetInitialState(InteractionContext context, InteractionState state)
        {
            if (_mMapContextToStates.ContainsKey(context))
                _mMapContextToStates[context] = state;
            else
                _mMapContextToStates.Add(context, state);
        }

        protected void RemoveInitialState(InteractionContext context)
        {
            if (_mMapContextToStates.ContainsKey(context))
                _mMapContextToStates.Remove(context);
        }

        /// <summary>
        /// A null context and an unregistered context both clear the initial state, leaving this
        /// interactor with no start state.
        /// </summary>
        internal void SetInteractionContextInternal(InteractionContext context)
        {
            if (context == null)
            {
                StateMachine.SetInitialState(null);
                return;
            }

            if (!_mMapContextToStates.ContainsKey(context))
            {
                StateMachine.SetInitialState(null);
                return;
            }

            StateMachine.SetInitialState(_mMapContextToStates[context]);
        }

        protected bool IsUpdateDelayed
        {
            get { return _delayedUpdateTime > 0; }
        }

        /// <summary>
        /// Reuses one timer, reading _delayedUpdateTime on every call, so a changed delay applies
        /// to the next start; the delay must be above zero, because Timer.Interval rejects zero or
        /// negative values.
        /// </summary>
        protected void StartDelayedUpdateTimer()
        {
            if (_timer == null)
                _timer = new Timer();
            // AutoReset false makes each Start raise Elapsed only once.
            _timer.AutoReset = false;
            _timer.Interval = _delayedUpdateTime;
            _timer.Start();

            if (!_timerHandlerInstalled)
            {
                _timer.Elapsed += _timerElapsedHandler.Handler;
                _timerHandlerInstalled = true;
            }
        }

        protected virtual void UpdateAffectedScenes()
        {
            Scene.RenderVisibleScenes();
        }

        protected virtual void UpdateDirectScenes()
        {
            MyScene.RenderScene();
        }

        /// <summary>
        /// Redraws this interactor's scene first, so direct feedback appears at once; the other
        /// visible scenes follow now or after the delay.
        /// </summary>
        protected void UpdateScenesInTwoPhases()
        {
            UpdateDirectScenes();

            if (IsUpdateDelayed)
                StartDelayedUpdateTimer();
            else
                UpdateAffectedScenes();
        }

        protected bool IsInClientArea(Point point)
        {
            return MyScene.IsPointInsideROI(point);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the redraw is passed to
        /// the scene's AsyncInvoke instead of being run here.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Keeps the timer disabled until the next StartDelayedUpdateTimer.
            _timer.Stop();
            MyScene.Interaction.AsyncInvoke(new System.Threading.ThreadStart(UpdateAffectedScenes));
        }
    }
}
