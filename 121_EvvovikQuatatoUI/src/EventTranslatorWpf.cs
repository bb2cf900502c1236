/*
 * Translates WPF keyboard and mouse event arguments into the visualization library's KeyEvent and
 * MouseEvent objects, so the rest of the code never handles WPF input types directly. Every mouse
 * event carries a position measured relative to the parent element passed to the constructor and
 * cut down to whole pixels, plus the original WPF arguments. Button, move and wheel events share
 * one private builder, while enter and leave build their events inline with the same pattern.
 */
using System.Windows;
using System.Windows.Input;
using Evvovik.Quatato.Visualization;

namespace Evvovik.Quatato.UI
{
    public class EventTranslatorWpf
    {
        public EventTranslatorWpf(IInputElement parent)
        {
            _parent = parent;
        }

        public KeyEvent CreateKeyEvent(KeyEventArgs e, KeyEventType type)
        {
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
            // that key is used instead; for example, Alt+F4 yields F4 rather than System.
            return new KeyEvent(type, e.Key == Key.System ? e.SystemKey : e.Key, e);
        }

        public MouseEvent CreateMouseButtonEvent(MouseButtonEventArgs e, MouseEventType type)
        {
            // A ChangedButton outside the five cases below keeps this default value.
            MouseButtonType button = default;

            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    button = MouseButtonType.Left;
                    break;
                case MouseButton.Middle:
                    button = MouseButtonType.Middle;
                    break;
                case MouseButton.Right:
                    button = MouseButtonType.Right;
                    break;
                case MouseButton.XButton1:
                    button = MouseButtonType.XButton1;
                    break;
                case MouseButton.XButton2:
                    button = MouseButtonType.XButton2;
                    break;
            }

            // Press and release events always carry a wheel delta of 0.
            return CreateMouseEvent(e, button, type, 0);
        }

        public MouseEvent CreateMouseMoveEvent(MouseEventArgs e)
        {
            // Only one button is reported, checked in the order Left, Right, Middle, XButton1,
            // XButton2, so dragging with Left and Right both held reports Left.
            MouseButtonType button = MouseButtonType.None;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                button = MouseButtonType.Left;
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                button = MouseButtonType.Right;
            }
            else if (e.MiddleButton == MouseButtonState.Pressed)
            {
                button = MouseButtonType.Middle;
            }
            else if (e.XButton1 == MouseButtonState.Pressed)
            {
                button = MouseButtonType.XButton1;
            }
            else if (e.XButton2 == MouseButtonState.Pressed)
            {
                button = MouseButtonType.XButton2;
            }

            return CreateMouseEvent(e, button, MouseEventType.Move, 0);
        }

        public MouseEvent CreateMouseWheelEvent(MouseWheelEventArgs e)
        {
            // Delta is passed through unscaled from WPF, with its sign giving the wheel direction.
            return CreateMouseEvent(e, MouseButtonType.None, MouseEventType.Wheel, e.Delta);
        }

        public MouseEvent CreateMouseEnterEvent(MouseEventArgs e)
        {
            var p = e.GetPosition(_parent);

            return new MouseEvent(MouseEventType.Enter,
                MouseButtonType.None,
                (int)p.X,
                (int)p.Y,
                0,
                e);
        }

        public MouseEvent CreateMouseLeaveEvent(MouseEventArgs e)
        {
            var p = e.GetPosition(_parent);

            return new MouseEvent(MouseEventType.Leave,
                MouseButtonType.None,
                (int)p.X,
                (int)p.Y,
                0,
                e);
        }

        private MouseEvent CreateMouseEvent(MouseEventArgs e, MouseButtonType mb, MouseEventType type, int delta)
        {
            // The int casts below truncate toward zero, so 10.7 becomes 10 and -0.5 becomes 0.
            var p = e.GetPosition(_parent);

            return new MouseEvent(type, 
                mb, 
                (int)p.X, 
                (int)p.Y,
                delta,
                e);
        }

        /// <summary>
        /// The coordinate reference for every GetPosition call in this class.
        /// </summary>
        private IInputElement _parent;
    }
}
