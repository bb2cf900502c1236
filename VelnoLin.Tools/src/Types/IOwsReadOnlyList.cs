using System.Collections.Generic;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A read-only view of a list.
    /// </summary>
    public interface IOwsReadOnlyList<T> : IReadOnlyList<T>
    {
        bool Contains(T item);

        int IndexOf(T item);
    }
}
