namespace Evvovik.GrayScaleEditor
{
    using System;

    /// <summary>
    /// Describes the selected frames
    /// </summary>
    [Flags]
    internal enum SelectedFrames : byte
    {
        /// <summary>
        /// No frame is selected
        /// </summary>
        None = 0,

        /// <summary>
        /// The left frame is selected
        /// </summary>
        Left = 1,

        /// <summary>
        /// The middle frame is selected
        /// </summary>
        Middle = 2,

        /// <summary>
        /// The right frame is selected
        /// </summary>
        Right = 4,

        /// <summary>
        /// All frames are selected
        /// </summary>
        All = Left | Middle | Right
    }
}
