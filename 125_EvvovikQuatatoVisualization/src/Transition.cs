/*
 * A transition that matches only events of type TEvent, optionally filtered by a predicate, and
 * runs a typed handler for them.
 */
using System;

namespace Evvovik.Quatato.Visualization
{
    public class Transition<TState, TEvent> : TransitionBase where TState : State where TEvent : InputEvent
    {
        private readonly Func<TEvent, bool> _canExecute;
        private readonly Action<TEvent> _execute;

        internal Transition(TState endState, Func<TEvent, bool> canExecute, Action<TEvent> execute)
            : base(endState)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        internal override bool CanExecute(InputEvent e)
        {
            // Events of another type give false through the as cast, so the predicate only ever
            // sees a TEvent.
            var evt = e as TEvent;

            if (evt != null)
            {
                if (_canExecute != null)
                {
                    return _canExecute(evt);
                }

                return true; //if no canExecute specified, then can execute
            }

            return false;
        }

        internal override void ExecuteHandler(InputEvent e)
        {
            var execute = _execute;
            if (execute != null)
            {
                // Direct cast: an event that is not a TEvent throws InvalidCastException here. A
                // null handler makes this method do nothing.
                execute((TEvent)e);
            }
        }
    }
}
