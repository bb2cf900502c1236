namespace Evvovik.Exposure.Client.Viewsets
{
    /// <summary>Special point structure. Used for the unmanaged Windows API calls.</summary>
    /// <remarks>
    /// The only difference with standard point: Values are not of type double, but of type int.
    /// </remarks>
    internal struct NativePoint
    {
        /// <summary>The horizontal position.</summary>
        /// <returns>Horizontal position in pixels.</returns>
        public int X;

        /// <summary>The vertical position.</summary>
        /// <returns>Vertical position in pixels.</returns>
        public int Y;
    }
}
