namespace Evvovik.MediaManagement.Automation.Contracts
{
    /// <summary>
    /// Data transfer object for a keyboard/mouse command of the MediaManagement Module
    /// </summary>
    internal class KeyboardMouseParameterDto
    {
        /// <summary>
        /// Specifies how much should be scrolled in the timeline
        /// </summary>
        public int ScrollMouseDelta { get; set; }

        /// <summary>
        /// Specifies whether the simulated CTRL-key is pushed or not
        /// </summary>
        public bool IsCtrlKeyPushed { get; set; }

        /// <summary>
        /// Specifies whether the simulated SHIFT-key is pushed or not
        /// </summary>
        public bool IsShiftKeyPushed { get; set; }
    }
}
