using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Extensions.Mixins
{
    /// <summary>
    /// The data attached to one host, one value per type: Set replaces the value of its type, Get
    /// reads it back, Remove drops it. Safe to use from several threads.
    /// </summary>
    public sealed class MixinContainer
    {
        private readonly Dictionary<Type, object> _mixins = new Dictionary<Type, object>();
        private readonly object _lock = new object();

        public MixinContainer(object host)
        {
            Host = host ?? throw new ArgumentNullException(nameof(host));
        }

        public object Host { get; }

        public bool Has<T>()
        {
            lock (_lock)
            {
                return _mixins.ContainsKey(typeof(T));
            }
        }

        /// <summary>
        /// Stores value under its declared type T, replacing what was stored for T before.
        /// </summary>
        public void Set<T>(T value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));

            lock (_lock)
            {
                _mixins[typeof(T)] = value;
            }
        }

        /// <summary>
        /// The value stored for T; throws when none is stored (check with <see cref="Has{T}"/> or
        /// use <see cref="TryGet{T}"/>).
        /// </summary>
        public T Get<T>()
        {
            if (TryGet(out T value))
                return value;

            throw new KeyNotFoundException($"No mixin of type {typeof(T)} is attached to {Host}.");
        }

        public bool TryGet<T>(out T value)
        {
            lock (_lock)
            {
                if (_mixins.TryGetValue(typeof(T), out object stored))
                {
                    value = (T)stored;
                    return true;
                }
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Drops the value stored for T; returns false when none was stored.
        /// </summary>
        public bool Remove<T>()
        {
            lock (_lock)
            {
                return _mixins.Remove(typeof(T));
            }
        }
    }
}
