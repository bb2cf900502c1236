using System;

namespace VelnoLin.Tools.EventArguments
{
    /// <summary>
    /// Carries one value with an event.
    /// </summary>
    public class OwsValueEventArgs<T> : EventArgs
    {
        public OwsValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
