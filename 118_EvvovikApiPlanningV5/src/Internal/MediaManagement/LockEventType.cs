namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    /// <summary>
    /// What a <see cref="LockEventArgs"/> tells of: locks acquired or released.
    /// </summary>
    internal enum LockEventType
    {
        Acquire,
        Release
    }
}
