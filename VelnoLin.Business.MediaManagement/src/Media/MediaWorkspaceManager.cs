using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace VelnoLin.Business.MediaManagement.Media
{
    /// <summary>
    /// The station's catalog of workspace prototypes, filled by the modules at their initialization. The
    /// catalog holds one prototype per logical type name (callers pick a prototype by that name): a later
    /// registration of the same type name takes the place of the earlier one.
    /// </summary>
    public class MediaWorkspaceManager : IMediaWorkspaceManager
    {
        private readonly object _syncRoot = new object();
        private readonly List<IMediaWorkspacePrototype> _prototypes = new List<IMediaWorkspacePrototype>();
        private readonly ILogger _logger;

        public MediaWorkspaceManager(ILoggerService loggerService)
        {
            if (loggerService == null)
            {
                throw new ArgumentNullException(nameof(loggerService));
            }

            _logger = loggerService.GetLogger(typeof(MediaWorkspaceManager));
        }

        /// <summary>A copy of the registered prototypes, in the order they were registered.</summary>
        public IEnumerable<IMediaWorkspacePrototype> MediaWorkspaceCatalog
        {
            get
            {
                lock (_syncRoot)
                {
                    return _prototypes.ToList();
                }
            }
        }

        public void RegisterPrototype(IMediaWorkspacePrototype prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException(nameof(prototype));
            }

            lock (_syncRoot)
            {
                if (_prototypes.Contains(prototype))
                {
                    return;
                }

                var index = _prototypes.FindIndex(registered => string.Equals(registered.LogicalTypeName, prototype.LogicalTypeName, StringComparison.Ordinal));
                if (index < 0)
                {
                    _prototypes.Add(prototype);
                    return;
                }

                _logger.Warn($"A workspace prototype of type '{prototype.LogicalTypeName}' was registered before; the new one takes its place.");
                _prototypes[index] = prototype;
            }
        }
    }
}
