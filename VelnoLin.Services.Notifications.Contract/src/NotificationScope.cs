using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelnoLin.Services.Notifications.Contract.Internal;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Gives the scope state to the code that transfers it between execution contexts.
    /// </summary>
    public interface INotificationScope
    {
        NotificationScopeTransferDto GetTransferDto();
    }

    /// <summary>
    /// Sets, for the current asynchronous flow, the audience and tracking id of the notifications
    /// published inside the using block. A scope applies to the listed notification types only, or
    /// to every type when none are listed. Scopes nest; disposing one restores the outer one.
    /// </summary>
    public sealed class NotificationScope : INotificationScope, IDisposable
    {
        private static readonly AsyncLocal<NotificationScope> _current = new AsyncLocal<NotificationScope>();

        /// <summary>
        /// Identifies this process instance among the notification clients.
        /// </summary>
        public static readonly Guid GlobalInstanceGuid = Guid.NewGuid();

        private readonly NotificationScope _outer;
        private readonly string[] _relatedNotificationTypes;
        private bool _disposed;

        public NotificationScope(NotificationScopeSelection scopeSelection, params Type[] relatedNotificationTypes)
            : this(scopeSelection, null, relatedNotificationTypes)
        {
        }

        public NotificationScope(NotificationScopeSelection scopeSelection, Guid? trackingId, params Type[] relatedNotificationTypes)
            : this(scopeSelection, trackingId, (relatedNotificationTypes ?? Array.Empty<Type>()).Where(t => t != null).Select(t => t.FullName).ToArray())
        {
        }

        private NotificationScope(NotificationScopeSelection scopeSelection, Guid? trackingId, string[] relatedNotificationTypes)
        {
            ScopeSelection = scopeSelection;
            TrackingId = trackingId;
            _relatedNotificationTypes = relatedNotificationTypes ?? Array.Empty<string>();
            _outer = _current.Value;
            _current.Value = this;
        }

        /// <summary>
        /// The innermost scope of the current flow, or null.
        /// </summary>
        public static NotificationScope Current => _current.Value;

        public NotificationScopeSelection ScopeSelection { get; }

        public Guid? TrackingId { get; }

        public IReadOnlyCollection<string> RelatedNotificationTypes => _relatedNotificationTypes;

        /// <summary>
        /// True when the scope applies to notifications of the given type.
        /// </summary>
        public bool AppliesTo(Type notificationType)
        {
            return _relatedNotificationTypes.Length == 0 ||
                   (notificationType != null && _relatedNotificationTypes.Contains(notificationType.FullName));
        }

        /// <summary>
        /// Makes a scope built from transferred state the current one.
        /// </summary>
        public static void Set(NotificationScopeTransferDto dto)
        {
            if (dto == null)
            {
                Clear();
                return;
            }

            _ = new NotificationScope(dto.ScopeSelection, dto.TrackingGuid, dto.RelatedNotificationTypes ?? Array.Empty<string>());
        }

        /// <summary>
        /// Leaves the current flow without a scope.
        /// </summary>
        public static void Clear()
        {
            _current.Value = null;
        }

        NotificationScopeTransferDto INotificationScope.GetTransferDto()
        {
            return new NotificationScopeTransferDto
            {
                ScopeSelection = ScopeSelection,
                TrackingGuid = TrackingId,
                RelatedNotificationTypes = _relatedNotificationTypes.ToArray(),
            };
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            if (ReferenceEquals(_current.Value, this))
                _current.Value = _outer;
        }
    }
}
