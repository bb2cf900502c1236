namespace VelnoLin.Shell.Contracts.Threading
{
    /// <summary>
    /// The events that call methods marked with <see cref="EventSourceOnlyAttribute"/>.
    /// </summary>
    public enum EventSourceEvent
    {
        Load
    }
}
