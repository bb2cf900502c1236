namespace Evvovik.Quatato.Domain.Context
{
    /// <summary>
    /// Defines how the message attribute object should receive a property update message.
    /// Can be used to keep the message attribute object last state.
    /// </summary>
    public enum RectangleMessageBehavior
    {
        /// <summary>
        /// The message attribute should be updated by the sender if the sender detected a change. No update is issued when the old and new values are equal.
        /// Default operation mode.
        /// </summary>
        UpdateIfChanged,

        /// <summary>
        /// The message attribute object should update it's values even if the sender didn't see properties change.
        /// </summary>
        ForceUpdate,

        /// <summary>
        /// The message attribute object doesn't update its values. Can be used to keep last values for anchoring functionality.
        /// </summary>
        PreventUpdate
    }
}
