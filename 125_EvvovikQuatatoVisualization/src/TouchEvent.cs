using System;
using System.Linq;
using System.Windows.Input;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// An InputEvent to represent touch operation on a device
    /// </summary>
    public class TouchEvent : InputEvent
    {
        /// <summary>
        /// The touch event action
        /// </summary>
        private TouchAction action;
        /// <summary>
        /// Gets the action for the event
        /// </summary>
        public TouchAction Action
        {
            // Read-only to callers; only subclasses set the action when they build the event from
            // a raw message.
            get { return action; }
            protected set { action = value; }
        }
        /// <summary>
        /// The id reporting the most recent action
        /// </summary>
        private int id;
        /// <summary>
        /// Gets the id reporting the most recent action
        /// </summary>
        public int Id
        {
            get { return id; }
            // Protected so that only subclasses assign the contact id that ties Down, Move and Up
            // of one touch together.
            protected set { id = value; }
        }
        /// <summary>
        /// The x position of the most recent event
        /// </summary>
        private int x;
        /// <summary>
        /// Gets the x position of the most recent event
        /// </summary>
        public int X
        {
            get { return x; }
            // X and Y are whole-number positions; only subclasses set them.
            protected set { x = value; }
        }
        /// <summary>
        /// The y position of the most recent event
        /// </summary>
        private int y;
        /// <summary>
        /// Gets the y position of the most recent event
        /// </summary>
        public int Y
        {
            get { return y; }
            protected set { y = value; }
        }
        /// <summary>
        /// The args from the low-level touch message
        /// </summary>
        private EventArgs args;
        /// <summary>
        /// Gets or sets the args of the raw Windows message
        /// </summary>
        public EventArgs Args
        {
            get { return args; }
            // Unlike the other members, any caller may replace the raw message args, and they may
            // be null.
            set { args = value; }
        }

        /// <summary>
        /// The kinds of touch action
        /// </summary>
        public enum TouchAction
        {
            /// <summary>
            /// Explicit values fix each action's number, so reordering the members does not change
            /// it.
            /// </summary>
            Down = 0,
            Move = 1,
            Up = 2
        }
    }
}
