using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A list that runs a change action after every change of its content (add, insert, remove,
    /// replace, clear). Changes that leave the content as it was (removing a missing item, clearing
    /// an empty list) run no action. Inside <see cref="BeginBulkChange"/> the action runs once, when
    /// the outermost bulk change ends, and only if something changed. By default every operation
    /// locks the list (<see cref="ThreadSafe"/>); the action itself runs outside the lock.
    /// </summary>
    public class ChangeActionList<T> : IList<T>, IOwsReadOnlyList<T>, IBulkChangeCapable
    {
        private readonly List<T> _items = new List<T>();
        private readonly object _sync = new object();
        private readonly Action _changeAction;
        private int _bulkDepth;
        private bool _changedDuringBulk;

        public ChangeActionList() : this(null)
        {
        }

        /// <param name="changeAction">Runs after each change; may be null.</param>
        public ChangeActionList(Action changeAction)
        {
            _changeAction = changeAction;
        }

        /// <summary>Whether operations lock the list; true by default.</summary>
        public bool ThreadSafe { get; set; } = true;

        public int Count => Read(() => _items.Count);

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => Read(() => _items[index]);
            set => Change(() =>
            {
                _items[index] = value;
                return true;
            });
        }

        public void Add(T item) => Change(() =>
        {
            _items.Add(item);
            return true;
        });

        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            var list = items.ToList();
            Change(() =>
            {
                _items.AddRange(list);
                return list.Count > 0;
            });
        }

        public void Insert(int index, T item) => Change(() =>
        {
            _items.Insert(index, item);
            return true;
        });

        public bool Remove(T item)
        {
            var removed = false;
            Change(() => removed = _items.Remove(item));
            return removed;
        }

        public void RemoveAt(int index) => Change(() =>
        {
            _items.RemoveAt(index);
            return true;
        });

        /// <summary>Removes every item that matches; returns how many were removed.</summary>
        public int RemoveAll(Predicate<T> match)
        {
            var removed = 0;
            Change(() => (removed = _items.RemoveAll(match)) > 0);
            return removed;
        }

        public void Clear() => Change(() =>
        {
            var hadItems = _items.Count > 0;
            _items.Clear();
            return hadItems;
        });

        public bool Contains(T item) => Read(() => _items.Contains(item));

        public int IndexOf(T item) => Read(() => _items.IndexOf(item));

        public void CopyTo(T[] array, int arrayIndex) => Read(() =>
        {
            _items.CopyTo(array, arrayIndex);
            return 0;
        });

        /// <summary>Enumerates a snapshot, so the list may change while a caller enumerates.</summary>
        public IEnumerator<T> GetEnumerator() => Read(() => _items.ToList()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public IDisposable BeginBulkChange()
        {
            Read(() => ++_bulkDepth);
            return new BulkChange(this);
        }

        private void EndBulkChange()
        {
            var runAction = Read(() =>
            {
                _bulkDepth--;
                if (_bulkDepth > 0 || !_changedDuringBulk)
                {
                    return false;
                }

                _changedDuringBulk = false;
                return true;
            });

            if (runAction)
            {
                _changeAction?.Invoke();
            }
        }

        private TResult Read<TResult>(Func<TResult> read)
        {
            if (!ThreadSafe)
            {
                return read();
            }

            lock (_sync)
            {
                return read();
            }
        }

        private void Change(Func<bool> change)
        {
            var runAction = Read(() =>
            {
                if (!change())
                {
                    return false;
                }

                if (_bulkDepth > 0)
                {
                    _changedDuringBulk = true;
                    return false;
                }

                return true;
            });

            if (runAction)
            {
                _changeAction?.Invoke();
            }
        }

        private sealed class BulkChange : IDisposable
        {
            private ChangeActionList<T> _owner;

            public BulkChange(ChangeActionList<T> owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                // A second Dispose must not end an outer bulk change.
                var owner = System.Threading.Interlocked.Exchange(ref _owner, null);
                owner?.EndBulkChange();
            }
        }
    }
}
