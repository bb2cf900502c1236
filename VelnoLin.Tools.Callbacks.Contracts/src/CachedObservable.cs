using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.Callbacks.Contracts
{
    /// <summary>
    /// An observable that keeps the values sent while nobody listens and hands them, in order,
    /// to the first observer that subscribes; later values go straight to every subscribed
    /// observer. A view model can thus send requests before its view is attached.
    /// </summary>
    public class CachedObservable<T> : IObservable<T>
    {
        private readonly object _lock = new object();
        private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();
        private readonly Queue<T> _cache = new Queue<T>();

        public void OnNext(T value)
        {
            IObserver<T>[] observers;
            lock (_lock)
            {
                if (_observers.Count == 0)
                {
                    _cache.Enqueue(value);
                    return;
                }
                observers = _observers.ToArray();
            }
            foreach (var observer in observers)
            {
                observer.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (observer == null)
                throw new ArgumentNullException(nameof(observer));

            T[] cached;
            lock (_lock)
            {
                _observers.Add(observer);
                cached = _cache.ToArray();
                _cache.Clear();
            }
            foreach (var value in cached)
            {
                observer.OnNext(value);
            }
            return new Subscription(this, observer);
        }

        private void Unsubscribe(IObserver<T> observer)
        {
            lock (_lock)
            {
                _observers.Remove(observer);
            }
        }

        private sealed class Subscription : IDisposable
        {
            private CachedObservable<T> _owner;
            private readonly IObserver<T> _observer;

            public Subscription(CachedObservable<T> owner, IObserver<T> observer)
            {
                _owner = owner;
                _observer = observer;
            }

            public void Dispose()
            {
                _owner?.Unsubscribe(_observer);
                _owner = null;
            }
        }
    }
}
