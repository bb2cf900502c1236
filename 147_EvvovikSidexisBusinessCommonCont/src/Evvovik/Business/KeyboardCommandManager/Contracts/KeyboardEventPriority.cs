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
        ExecuteFirst,

        // Names under which the dispatcher and the registering hosts use the tiers: bindings of
        // the first tier are handled "with priority", the second "in order", the last "delayed".
        Priority = ExecuteFirst,
        High = ExecuteFirst,
        InTransition = ExecuteInOrder,
        Handled = ExcecuteLast
    }
}
