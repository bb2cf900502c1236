using System;
using System.Windows.Input;
using Evvovik.Quatato.Visualization.Cursors;

namespace Evvovik.Quatato.Visualization.Interactors
{
    /// <summary>
    /// Provides interactor mouse configuration
    /// </summary>
    public class InteractorMouseConfig
    {
        /// <summary>
        /// Cursors are held as factories, not instances, so each read can yield a cursor resolved
        /// at that moment. The constructor and the null checks keep every factory non-null.
        /// </summary>
        Func<Cursor> _idleCursor;
        Func<Cursor> _hoverCursor;
        Func<Cursor> _startCursor;
        Func<Cursor> _moveCursor;

        /// <summary>
        /// Initializes the config
        /// </summary>
        public InteractorMouseConfig()
        {
            // Defaults are an arrow when idle, an open hand on hover, and a closed hand for both
            // start and move, so start and move look alike unless one is replaced.
            _idleCursor = () => CustomCursors.Arrow;
            _hoverCursor = () => CustomCursors.HandOpen;
            _startCursor = () => CustomCursors.HandClose;
            _moveCursor = () => CustomCursors.HandClose;
            // The left button starts the interaction unless this is changed. The setter takes any
            // value without a check.
            ButtonType = MouseButtonType.Left;
        }

        /// <summary>
        /// The mouse button type
        /// </summary>
        public MouseButtonType ButtonType { get; set; }

        /// <summary>
        /// The cursor for idle interactor mouse state
        /// </summary>
        public Func<System.Windows.Input.Cursor> IdleCursor
        {
            get
            {
                return _idleCursor;
            }
            set
            {
                // A null factory is rejected here so callers can invoke IdleCursor without a null
                // check. The same rule holds for the other three cursor setters.
                if (value == null)
                    throw new ArgumentNullException("IdleCursor");

                _idleCursor = value;
            }
        }

        /// <summary>
        /// The cursor for hovering interactor mouse state
        /// </summary>
        public Func<System.Windows.Input.Cursor> HoverCursor
        {
            get
            {
                return _hoverCursor;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("HoverCursor");

                _hoverCursor = value;
            }
        }

        /// <summary>
        /// The cursor for start interaction mouse state
        /// </summary>
        public Func<System.Windows.Input.Cursor> StartCursor
        {
            get
            {
                return _startCursor;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("StartCursor");

                _startCursor = value;
            }
        }

        /// <summary>
        /// The cursor for move interaction mouse state
        /// </summary>
        public Func<System.Windows.Input.Cursor> MoveCursor
        {
            get
            {
                return _moveCursor;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("MoveCursor");

                _moveCursor = value;
            }
        }
    }
}
