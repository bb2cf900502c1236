using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A State represents a set of transitions.  A transition is a process that handles a user input.
    /// </summary>
    public class State
    {
        //Holds a collection of transitions that are tested during the OnEvent call.
        protected List<TransitionBase> Transitions;

        public State()
        {
            Transitions = new List<TransitionBase>();
        }

        internal void AddTransition(TransitionBase transition)
        {
            // Null is rejected so GetTransition can call CanExecute on every entry without
            // checking.
            if (transition == null)
                throw new ArgumentNullException();
            Transitions.Add(transition);
        }

        /// <summary>
        /// An internal method that gets the appropriate transition(if any) for a specific input event.
        /// </summary>
        internal TransitionBase GetTransition(InputEvent e)
        {
            // Transitions are tested in the order they were added and the first match wins; null
            // means no transition handles the event.
            return Transitions.Where(transition => transition.CanExecute(e)).ToArray().FirstOrDefault();
        }
    }

    /// <summary>
    /// A StateMachine maintains a set of states and provides a public API that allows 
    /// the client to configure states and the transitions between states.
    /// </summary>
    public class StateMachine<TState> : StateMachineBase where TState : State, new()
    {
        //The collection of states.
        private readonly List<TState> _states;

        /// <summary>
        /// Gets the current state.
        /// </summary>
        public TState CurrentState
        {
            // The cast holds because SetInitialState only accepts states of type TState.
            get { return (TState)m_CurrentState; }
        }

        public StateMachine()
        {
            _states = new List<TState>();
        }

        /// <summary>
        /// Creates a state.
        /// </summary>
        public TState CreateState()
        {
            var state = new TState();
            // Only states created here count as existing for CreateTransition and SetInitialState.
            _states.Add(state);
            return state;
        }

        /// <summary>
        /// Creates a transition between states.
        /// </summary>
        public void CreateTransition<TEvent>(TState start, TState end, Func<TEvent, bool> canExecute,
            Action<TEvent> execute) where TEvent : InputEvent
        {
            if (start == null)
                throw new ArgumentNullException("The start state is null.");
            if (end == null)
                throw new ArgumentNullException("The end state is null.");

            // Both ends must belong to this machine, otherwise a transition could lead to a state
            // it does not track.
            if (!_states.Contains(start) || !_states.Contains(end))
                throw new InvalidOperationException("Creating transition with a non-existent state.");

            // The transition is stored on the start state and is tried only while that state is
            // current.
            start.AddTransition(new Transition<TState, TEvent>(end, canExecute, execute));
        }

        public void SetInitialState(TState state)
        {
            // Null is allowed and clears the current state; any other state must have come from
            // CreateState.
            if (state != null && !_states.Contains(state))
                throw new InvalidOperationException("Setting a non-existent state as the starting state.");

            m_CurrentState = state;
        }
    }
}
