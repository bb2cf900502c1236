namespace Evvovik.Api.Planning.V4.Runtime.Media
{
    /// <summary>
    /// The lock an extension holds on a loaded medium.
    /// </summary>
    public enum LockLevel
    {
        None,
        Read,
        Write,
        Exclusive
    }
}
