using System;

namespace VelnoLin.Tools.EventArguments
{
    /// <summary>
    /// Carries the value before and after a change.
    /// </summary>
    public class OwsValueChangedEventArgs<T> : EventArgs
    {
        public OwsValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
