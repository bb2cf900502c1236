using System.Collections;
using System.Collections.Generic;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// A read-only view of a frame's own list (its filters, its annotations): callers see changes
    /// but cannot make them.
    /// </summary>
    internal sealed class OwsReadOnlyList<T> : IOwsReadOnlyList<T>
    {
        private readonly List<T> _items;

        public OwsReadOnlyList(List<T> items)
        {
            _items = items;
        }

        public T this[int index] => _items[index];

        public int Count => _items.Count;

        public bool Contains(T item) => _items.Contains(item);

        public int IndexOf(T item) => _items.IndexOf(item);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
