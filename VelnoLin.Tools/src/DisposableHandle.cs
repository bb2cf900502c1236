using System;
using System.Threading;

namespace VelnoLin.Tools
{
    /// <summary>
    /// An <see cref="IDisposable"/> that runs an action when disposed, for handing out
    /// "undo" handles (unsubscribe, unregister...). The action runs at most once, even when
    /// Dispose is called from several threads.
    /// </summary>
    public sealed class DisposableHandle : IDisposable
    {
        private Action _onDispose;

        public DisposableHandle(Action onDispose)
        {
            _onDispose = onDispose;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _onDispose, null)?.Invoke();
        }
    }
}
