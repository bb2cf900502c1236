using System;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// An undoable action: Do runs it once, Undo reverts it, Redo runs it again after an undo.
    /// Calls out of that order throw InvalidOperationException.
    /// </summary>
    public abstract class ActionBase
    {
        /// <summary>
        /// True after Do or Redo, false after Undo.
        /// </summary>
        public bool IsDone { get; private set; }

        private bool _wasDone;

        public void Do()
        {
            if (_wasDone)
                throw new InvalidOperationException("The action has already been done; use Redo after Undo.");
            OnDo();
            _wasDone = true;
            IsDone = true;
        }

        public void Undo()
        {
            if (!IsDone)
                throw new InvalidOperationException("The action is not done, so it cannot be undone.");
            OnUndo();
            IsDone = false;
        }

        public void Redo()
        {
            if (!_wasDone || IsDone)
                throw new InvalidOperationException("Only an undone action can be redone.");
            OnRedo();
            IsDone = true;
        }

        protected abstract void OnDo();

        protected abstract void OnUndo();

        protected abstract void OnRedo();
    }
}
