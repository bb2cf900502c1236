namespace Evvovik.Business.KeyboardCommandManager.Contracts
{
    /// <summary>
    /// The member name ExcecuteLast is kept as written. Renaming it would break code that uses it.
    /// </summary>
    public enum KeyboardEventPriority
    {
        Unknown,
        ExecuteInOrder,
        ExcecuteLast,
        ExecuteFirst
    }
}
