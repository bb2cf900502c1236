namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// How the focus point of an object is shown; only Full allows the focus point to be set.
    /// </summary>
    public enum SceneModelFocusPointVisibility
    {
        /// <summary>
        /// Hidden - the normal way to display the Object
        /// </summary>
        Hidden,
        /// <summary>
        /// Small - display the focus-point in a minimal way - cannot be used to set the focus point
        /// </summary>
        Small,
        /// <summary>
        /// Full - display the focus point in advanced format - can be used to set the focus point
        /// </summary>
        Full,
        /// <summary>
        /// None - do not derive the Object, and use the positions as detected.
        /// </summary>
        None
    }
}
