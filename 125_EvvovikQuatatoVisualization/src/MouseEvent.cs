/*
 * Wraps one mouse input as an InputEvent: type, button, position, wheel delta and the WPF
 * MouseEventArgs are set once in the constructor through private setters, so code outside the
 * class can only read them.
 */
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Quatato.Visualization {
    public class MouseEvent : InputEvent {
        /// <summary>
        /// Coordinates arrive as whole numbers, so any fractional position must already be rounded
        /// by the caller; delta is stored unchanged.
        /// </summary>
        public MouseEvent(MouseEventType type, MouseButtonType button, int x, int y, int delta, MouseEventArgs args) {
            Type = type;
            Button = button;
            Delta = delta;
            X = x;
            Y = y;
            EventArgs = args;
        }

        MouseButtonType _button;
        int _delta;
        MouseEventArgs _eventArgs;
        MouseEventType _type;
        int _x;
        int _y;

        public MouseButtonType Button {
            get { return _button; }
            private set {
                _button = value;
            }
        }

        public int Delta {
            get { return _delta; }
            private set {
                _delta = value;
            }
        }

        public MouseEventArgs EventArgs {
            get { return _eventArgs; }
            private set {
                _eventArgs = value;
            }
        }

        public MouseEventType Type {
            get { return _type; }
            private set {
                _type = value;
            }
        }

        public int X {
            get { return _x; }
            private set {
                _x = value;
            }
        }

        public int Y {
            get { return _y; }
            private set {
                _y = value;
            }
        }

        /// <summary>
        /// Builds a new WPF Point from the integer coordinates on each call, e.g. X=12, Y=40 gives
        /// (12.0, 40.0).
        /// </summary>
        public Point ToPoint() {
            return new Point(X, Y);
        }
    }
}
