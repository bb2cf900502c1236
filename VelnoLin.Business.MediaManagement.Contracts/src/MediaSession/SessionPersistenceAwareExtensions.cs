using System;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Helpers for objects that take part in session backups.
    /// </summary>
    public static class SessionPersistenceAwareExtensions
    {
        /// <summary>
        /// Wraps a single persistence-aware object into an enumeration, e.g. as the result of
        /// <see cref="ISessionPersistenceAware.GetPersistenceObjects"/> for an object without nested ones.
        /// </summary>
        public static IEnumerable<ISessionPersistenceAware> AsEnumerable(this ISessionPersistenceAware item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            yield return item;
        }
    }
}
