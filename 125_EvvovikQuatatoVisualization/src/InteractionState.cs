/*
 * Extends a state-machine state with the cursor to show, the response the interactor reports and a
 * text description. The cursor is held as a factory, so the actual cursor is produced each time it
 * is read.
 */
using System;

namespace Evvovik.Quatato.Visualization
{
    using System.Windows.Input;

    public class InteractionState : State
    {
        private Func<Cursor> _mCursor;

        private InteractorResponse _mResponse;

        private string _mDescription;

        public Func<Cursor> Cursor
        {
            get { return _mCursor; }
            internal set { _mCursor = value; }
        }

        public InteractorResponse Response
        {
            get { return _mResponse; }
            internal set { _mResponse = value; }
        }

        public string Description
        {
            get { return _mDescription; }
            set { _mDescription = value; }
        }

        public InteractionState()
            : base()
        {
            // Defaults to the arrow cursor, so a state created without a cursor still yields one.
            _mCursor = () => System.Windows.Input.Cursors.Arrow;
        }
    }
}
