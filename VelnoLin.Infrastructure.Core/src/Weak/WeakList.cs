using System;
using System.Collections;
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.Core.Weak
{
    /// <summary>
    /// A list that does not keep its items alive. Enumerating yields the items that are still alive
    /// (in the order they were added) and drops the collected ones.
    /// </summary>
    public class WeakList<T> : IEnumerable<T> where T : class
    {
        private readonly object _sync = new object();
        private readonly List<WeakReference<T>> _items = new List<WeakReference<T>>();

        /// <summary>Number of items still alive.</summary>
        public int Count
        {
            get { return Snapshot().Count; }
        }

        public void Add(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            lock (_sync)
            {
                _items.Add(new WeakReference<T>(item));
            }
        }

        /// <summary>Removes the first entry referring to <paramref name="item"/>; false if there is none.</summary>
        public bool Remove(T item)
        {
            lock (_sync)
            {
                var index = _items.FindIndex(reference => reference.TryGetTarget(out var target) && ReferenceEquals(target, item));
                if (index < 0)
                {
                    return false;
                }

                _items.RemoveAt(index);
                return true;
            }
        }

        public void Clear()
        {
            lock (_sync)
            {
                _items.Clear();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Snapshot().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private List<T> Snapshot()
        {
            lock (_sync)
            {
                var alive = new List<T>(_items.Count);
                _items.RemoveAll(reference =>
                {
                    if (reference.TryGetTarget(out var target))
                    {
                        alive.Add(target);
                        return false;
                    }

                    return true;
                });
                return alive;
            }
        }
    }
}
