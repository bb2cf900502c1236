/*
 * Wraps one keyboard input as an InputEvent: the event type, the key and the WPF KeyEventArgs it
 * came from, all fixed at construction.
 */
using System.Windows.Input;

namespace Evvovik.Quatato.Visualization {
    public class KeyEvent : InputEvent {
        readonly KeyEventArgs eventArgs;
        readonly Key key;
        readonly KeyEventType type;

        /// <summary>
        /// The key is stored as passed and is not read from args.
        /// </summary>
        public KeyEvent(KeyEventType type, Key key, KeyEventArgs args) {
            eventArgs = args;
            this.key = key;
            this.type = type;
        }

        public KeyEventArgs EventArgs { get {
            return eventArgs;
        } }

        public Key Key {
            get {
                return key;
            }
        }

        public KeyEventType Type {
            get {
                return type;
            }
        }
    }
}
