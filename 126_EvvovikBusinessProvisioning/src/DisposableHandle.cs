using System;

namespace Evvovik.Business.Provisioning
{
    /// <summary>
    /// Handler that automatically removes on disposing
    /// </summary>
    internal class DisposableHandle : IDisposable
    {
        /// <summary>
        /// The on dispose action
        /// </summary>
        private Action _onDisposeAction;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="onDisposeAction">The action being performed on dispose</param>
        public DisposableHandle(Action onDisposeAction)
        {
            _onDisposeAction = onDisposeAction;
        }

        /// <summary>
        /// The action runs at most once. Later calls find the field cleared and do nothing.
        /// </summary>
        public void Dispose()
        {
            _onDisposeAction?.Invoke();
            _onDisposeAction = null;
            GC.SuppressFinalize(this);
        }
    }
}
