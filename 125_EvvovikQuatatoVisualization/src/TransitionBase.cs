/*
 * Base for transitions: the target state is fixed at construction, while subclasses decide which
 * events match and what runs when one fires.
 */
namespace Evvovik.Quatato.Visualization
{
    public abstract class TransitionBase
    {
        private State m_NextState;

        protected TransitionBase(State nextState)
        {
            m_NextState = nextState;
        }

        internal abstract bool CanExecute(InputEvent e);

        internal abstract void ExecuteHandler(InputEvent e);

        internal State NextState
        {
            get
            {
                return m_NextState;
            }
        }
    }
}
