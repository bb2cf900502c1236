using System;
using System.Diagnostics.CodeAnalysis;
using VelnoLin.Tools.Weak;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// When multiple selections occour without updated user input inbetween counts as one selection.
    /// Prevents multiple algorithm executions caused by e.g. multiple affected ROIs
    /// </summary>
    public class UserInputRequestDispatcher
    {
        /// <summary>
        /// Timeout between two selections in milliseconds.
        /// </summary>
        public const int RequestTimeout = 300;

        #region Fields

        readonly Action _requestUserInput;

        OwsWeakMulticastDelegate _userInputRequestFinished;

        DateTime _prevSelection;
        readonly TimeSpan _doubleSelectTimeout;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInputRequestDispatcher"/> class.
        /// </summary>
        /// <param name="requestUserInput">The request user input.</param>
        /// <exception cref="ArgumentNullException">requestUserInput</exception>
        [SuppressMessage("ReSharper", "ExceptionNotDocumentedOptional")]
        public UserInputRequestDispatcher(Action requestUserInput)
        {
            // MinValue makes the first selection always count as the start of a pair, since the
            // elapsed time is far above the timeout.
            _prevSelection = DateTime.MinValue;
            _doubleSelectTimeout = TimeSpan.FromMilliseconds(RequestTimeout);

            // Checked after the fields are set, so a null action still throws before any request
            // can run.
            if (requestUserInput == null)
                throw new ArgumentNullException("requestUserInput");

            _requestUserInput = requestUserInput;
        }

        #endregion

        #region Events

        /// <summary>
        /// Occours when the user input request finished.
        /// </summary>
        public event EventHandler UserInputRequestFinished
        {
            add
            {
                // CombineUnique adds a handler at most once, so subscribing twice raises the event
                // only once per call.
                _userInputRequestFinished = OwsWeakMulticastDelegate.CombineUnique(_userInputRequestFinished, value);
            }
            remove
            {
                _userInputRequestFinished = OwsWeakMulticastDelegate.Remove(_userInputRequestFinished, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Needs to be called each time a selection occours.
        /// </summary>
        public void SelectionOccured()
        {
            // Only the second of two selections within 300 ms requests input; a lone selection
            // just stores its time and triggers nothing.
            if ((DateTime.Now - _prevSelection) < _doubleSelectTimeout)
            {
                // Resetting to MinValue makes a third quick selection start a new pair instead of
                // requesting input again.
                _prevSelection = DateTime.MinValue;
                RequestUserInput();
            }
            else
            {
                _prevSelection = DateTime.Now;
            }
        }

        /// <summary>
        /// Requests user input by calling the given action.
        /// </summary>
        public void RequestUserInput()
        {
            // Calling this directly bypasses the double selection check.
            _requestUserInput();
        }

        /// <summary>
        /// Raises the user input request finished event.
        /// </summary>
        public void RaiseUserInputRequestFinished()
        {
            // Copied to a local so a concurrent unsubscribe cannot null the field between the
            // check and the call.
            var eventDelegates = _userInputRequestFinished;

            eventDelegates?.InvokeSafe(this, EventArgs.Empty);
        }

        #endregion
    }
}
