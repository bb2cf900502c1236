using System.Windows;
using System.Windows.Input;


namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Phases of one interaction, from start through updates to finish.
    /// </summary>
    public enum InteractionStateEnum
    {
        INTERACTION_STARTED,
        INTERACTION_ONGOING,
        INTERACTION_FINISHED
    };

    /// <summary>
    /// An interactor's answer to an input event: ignore it, only change the cursor, or take charge
    /// of the interaction.
    /// </summary>
    public enum InteractorResponse
    {
        NoInterest,
        CursorChange,
        Responsible
    }

    /// <summary>
    /// Callback that receives one input event.
    /// </summary>
    public delegate void InputEventHandler(InputEvent e);

    public enum KeyEventType
    {
        KeyDown,
        KeyUp
    }

    public enum MouseEventType
    {
        MouseDown,
        MouseMove,
        MouseUp,
        MouseWheel,
        MouseDoubleClick,
        MouseEnter,
        MouseLeave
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
