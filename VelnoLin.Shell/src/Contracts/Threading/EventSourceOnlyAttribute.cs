using System;

namespace VelnoLin.Shell.Contracts.Threading
{
    /// <summary>
    /// Marks a method that only the given event source may call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class EventSourceOnlyAttribute : Attribute
    {
        public EventSourceOnlyAttribute(EventSourceEvent sourceEvent)
        {
            SourceEvent = sourceEvent;
        }

        public EventSourceEvent SourceEvent { get; }
    }
}
