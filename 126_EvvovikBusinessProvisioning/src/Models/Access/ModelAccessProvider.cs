/*
 * Guards one shared model instance with a ReaderWriterLockSlim. Callers get the instance through
 * an out parameter and must dispose the returned handle to release the lock. The lock uses the
 * default no-recursion policy, so nesting another access call on the same thread throws
 * LockRecursionException.
 */
using System;
using System.Threading;
using VelnoLin.Tools;

namespace Evvovik.Business.Provisioning.Models.Access
{
    public class ModelAccessProvider<TModel> : IModelAccessProvider<TModel>
        where TModel : class
    {
        private readonly TModel _model;
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        public ModelAccessProvider(TModel model)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
        }

        public IDisposable AccessForRead(out TModel model)
        {
            _lock.EnterReadLock();
            model = _model;

            return new DisposableHandle(() =>
            {
                // Checking the hold first makes a second Dispose on the same thread a no-op.
                if (_lock.IsReadLockHeld) {
                    _lock.ExitReadLock();
                }
            });
        }

        public IDisposable AccessForWrite(out TModel model)
        {
            _lock.EnterWriteLock();
            model = _model;

            return new DisposableHandle(() =>
            {
                if (_lock.IsWriteLockHeld) {
                    _lock.ExitWriteLock();
                }
            });
        }
    }
}
