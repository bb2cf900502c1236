/*
 * Drives a state machine with input events: the current state picks a transition for each event,
 * the transition's handler runs, and then the machine moves to that transition's next state.
 */
namespace Evvovik.Quatato.Visualization
{
    public class StateMachineBase
    {
        protected State m_CurrentState;

        internal State CurrentState
        {
            get
            {
                return m_CurrentState;
            }
        }

        #region Public functions

        public virtual void ProcessEvent(InputEvent e)
        {
            // With no current state, every event is ignored.
            if (m_CurrentState != null)
            {
                TransitionBase transition = m_CurrentState.GetTransition(e);
                if (transition != null)
                {
                    transition.ExecuteHandler(e);
                    // A self-transition runs its handler but leaves the state as it is and logs
                    // nothing.
                    if (transition.NextState == m_CurrentState)
                        return;
                    m_CurrentState = transition.NextState;
                    // The state has already changed here; the cast needs the new state to be an
                    // InteractionState, or it throws InvalidCastException.
                    System.Console.WriteLine("Transition to: " + ((InteractionState)m_CurrentState).Description);
                }
            }
        }

        #endregion
    }
}
