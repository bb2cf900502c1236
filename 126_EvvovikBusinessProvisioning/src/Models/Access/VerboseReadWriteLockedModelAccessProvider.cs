/*
 * Decorates another model access provider with debug logging around each lock step. Each access
 * logs before and after acquiring through the decorated provider. The returned handle logs before
 * and after disposing the inner handle, so a Before enter line with no matching After enter line
 * shows a caller still waiting for the lock. Locking itself is left entirely to the decorated
 * provider.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using System;

namespace Evvovik.Business.Provisioning.Models.Access
{
    public class VerboseReadWriteLockedModelAccessProvider<TModel> : IModelAccessProvider<TModel> where TModel : class
    {
        private readonly IModelAccessProvider<TModel> _decorated;
        private readonly ILogger _logger;

        public VerboseReadWriteLockedModelAccessProvider(ILogger logger, IModelAccessProvider<TModel> decorated)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
        }

        public IDisposable AccessForRead(out TModel model)
        {
            _logger.Debug($"Before enter READ_ACCESS to model of type '{typeof(TModel)}'.");
            // If the inner call throws, no handle is returned and the After enter line is never
            // written.
            var decoratedDisposable = _decorated.AccessForRead(out model);
            _logger.Debug($"After enter READ_ACCESS to model of type '{typeof(TModel)}'.");

            return new DisposableHandle(() =>
            {
                _logger.Debug($"Before exit READ_ACCESS to model of type '{typeof(TModel)}'.");
                // Releasing is delegated to the inner handle; this wrapper keeps no lock state of
                // its own.
                decoratedDisposable.Dispose();
                _logger.Debug($"After exit READ_ACCESS to model of type '{typeof(TModel)}'.");
            });
        }

        public IDisposable AccessForWrite(out TModel model)
        {
            _logger.Debug($"Before enter WRITE_ACCESS to model of type '{typeof(TModel)}'.");
            var decoratedDisposable = _decorated.AccessForWrite(out model);
            _logger.Debug($"After enter WRITE_ACCESS to model of type '{typeof(TModel)}'.");

            return new DisposableHandle(() =>
            {
                _logger.Debug($"Before exit WRITE_ACCESS to model of type '{typeof(TModel)}'.");
                decoratedDisposable.Dispose();
                _logger.Debug($"After exit WRITE_ACCESS to model of type '{typeof(TModel)}'.");
            });
        }
    }
}
