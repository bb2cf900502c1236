/*
 * Declares the input vocabulary: interaction phases, interactor replies, an input event handler
 * delegate, and the kinds of key and mouse events and mouse buttons.
 */
using System.Windows;
using System.Windows.Input;


namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Phases of one interaction, declared as starting, updating, ending.
    /// </summary>
    public enum InteractionStateEnum
    {
        Starting,
        Updating,
        Ending
    };

    public enum InteractorResponse
    {
        NoInterest,
        CursorChange,
        Responsible
    }

    public delegate void InputEventHandler(InputEvent e);

    public enum KeyEventType
    {
        KeyDown,
        KeyUp
    }

    public enum MouseEventType
    {
        Down,
        Move,
        Up,
        Wheel,
        DoubleClick,
        Enter,
        Leave
    }

    public enum MouseButtonType
    {
        None,
        Left,
        Right,
        Middle,
        XButton1,
        XButton2
    }
}
