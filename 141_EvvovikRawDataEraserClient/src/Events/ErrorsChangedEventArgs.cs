/*
 * Event data that carries a sequence of error messages, set once in the constructor and read-only
 * to subscribers.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.RawDataEraser.Client.Events
{
    public class ErrorsChangedEventArgs : EventArgs
    {
        public ErrorsChangedEventArgs(IEnumerable<string> errors)
        {
            // The reference is stored as given, so a null argument stays null.
            Errors = errors;
        }

        private IEnumerable<string> _errors;
        public  IEnumerable<string> Errors
        {
            get => _errors;
            private set => _errors = value;
        }
    }
}
