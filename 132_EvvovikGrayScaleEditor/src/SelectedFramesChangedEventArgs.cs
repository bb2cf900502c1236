namespace Evvovik.GrayScaleEditor
{
    using System;

    /// <summary>
    /// Provides data changes for an internal selection
    /// </summary>
    internal class SelectedFramesChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the selected frames 
        /// </summary>
        public SelectedFrames SelectedFrames
        {
            // Get-only auto-property, so the selection is fixed once the args are built; listeners
            // see the value as it was when the change was raised.
            get;
        }

        /// <summary>
        /// Initializes new instance of the <see cref="SelectedFramesChangedEventArgs"/> class.
        /// </summary>
        public SelectedFramesChangedEventArgs(SelectedFrames selectedFrames)
        {
            // Any combination is accepted, e.g. Left | Right gives 5.
            this.SelectedFrames = selectedFrames;
        }
    }
}
