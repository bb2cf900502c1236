using System;

namespace Evvovik.Exposure.Client.Viewsets.EventArgs
{
    /// <summary>
    /// Event with additional information for an event.
    /// </summary>
    sealed class ModeChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets or sets the old value.
        /// </summary>
        public Enums.Mode OldValue { get; private set; }

        /// <summary>
        /// Gets or sets the new value.
        /// </summary>
        public Enums.Mode NewValue { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public ModeChangedEventArgs(Enums.Mode oldValue, Enums.Mode newValue)
        {
            // Both values are set only here and never change afterward, so handlers always see the
            // pair from a single transition.
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
