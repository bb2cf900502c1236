using System;
using System.Collections.Generic;
using System.Windows.Threading;
using VelnoLin.Tools.Callbacks.Contracts;

namespace VelnoLin.Presentation.Common.Rendering
{
    /// <summary>
    /// Hands the requests a view model sends to its view on to the view's handlers, on the view's
    /// dispatcher. A request with an immediate handler runs as soon as it arrives; any other
    /// request is queued, the view's arrange pass is invalidated, and the queue is drained when
    /// the view calls <see cref="HandleArrangeRequests"/> from its arrange pass.
    /// </summary>
    public class RequestDispatcher
    {
        private readonly Dispatcher _dispatcher;
        private readonly Action _invalidateArrange;
        private readonly Dictionary<Type, Action<IRequest>> _immediateHandlers = new Dictionary<Type, Action<IRequest>>();
        private readonly Dictionary<Type, Action<IRequest>> _arrangeHandlers = new Dictionary<Type, Action<IRequest>>();
        private readonly Queue<IRequest> _arrangeRequests = new Queue<IRequest>();
        private readonly object _lock = new object();
        private IDisposable _subscription;

        public RequestDispatcher(Dispatcher dispatcher, Action invalidateArrange)
        {
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            _invalidateArrange = invalidateArrange ?? throw new ArgumentNullException(nameof(invalidateArrange));
        }

        public void HandleImmediateRequest<TRequest>(Action<TRequest> handler) where TRequest : IRequest
        {
            lock (_lock)
            {
                _immediateHandlers[typeof(TRequest)] = request => handler((TRequest)request);
            }
        }

        public void HandleArrangeRequest<TRequest>(Action<TRequest> handler) where TRequest : IRequest
        {
            lock (_lock)
            {
                _arrangeHandlers[typeof(TRequest)] = request => handler((TRequest)request);
            }
        }

        /// <summary>
        /// Listens to the given requests instead of the ones listened to before.
        /// </summary>
        public void SubscribeTo(IObservable<IRequest> requests)
        {
            _subscription?.Dispose();
            _subscription = requests?.Subscribe(new RequestObserver(this));
        }

        /// <summary>
        /// Runs the queued requests; called from the view's arrange pass.
        /// </summary>
        public void HandleArrangeRequests()
        {
            while (true)
            {
                IRequest request;
                Action<IRequest> handler;
                lock (_lock)
                {
                    if (_arrangeRequests.Count == 0)
                        return;
                    request = _arrangeRequests.Dequeue();
                    _arrangeHandlers.TryGetValue(request.GetType(), out handler);
                }
                handler?.Invoke(request);
            }
        }

        private void OnRequest(IRequest request)
        {
            if (request == null)
                return;

            Action<IRequest> immediateHandler;
            lock (_lock)
            {
                if (!_immediateHandlers.TryGetValue(request.GetType(), out immediateHandler))
                {
                    _arrangeRequests.Enqueue(request);
                }
            }

            if (immediateHandler != null)
            {
                RunOnDispatcher(() => immediateHandler(request));
            }
            else
            {
                RunOnDispatcher(_invalidateArrange);
            }
        }

        private void RunOnDispatcher(Action action)
        {
            if (_dispatcher.CheckAccess())
                action();
            else
                _dispatcher.BeginInvoke(action);
        }

        private sealed class RequestObserver : IObserver<IRequest>
        {
            private readonly RequestDispatcher _owner;

            public RequestObserver(RequestDispatcher owner)
            {
                _owner = owner;
            }

            public void OnNext(IRequest value) => _owner.OnRequest(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
