namespace VelnoLin.Shell.Contracts.Cursors.MouseCursor
{
    /// <summary>
    /// The mouse cursor shown while the application is busy.
    /// </summary>
    public enum MouseCursorType
    {
        Wait
    }
}
