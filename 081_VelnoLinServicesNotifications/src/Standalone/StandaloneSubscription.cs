/*
 * Forwards a notification to a callback only if it matches this subscription's context, exact
 * notification type, category ("*" accepts any) and, when set, patient. Dispose clears the
 * callback and raises the internal Disposed event.
 */
using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.Notifications.Standalone
{
    public class StandaloneSubscription : IDisposable
    {
        private Action<string, INotification, Guid?, NotificationScopeSelection?, string> _callback;
        protected Type _subscriptionType;
        protected string _category;
        protected Guid? _patientGuid;
        protected NotificationContext _context;

        internal StandaloneSubscription(NotificationContext context, Type subscriptionType, string category, Guid? patientGuid, Action<string, INotification, Guid?, NotificationScopeSelection?, string> callback)
        {
            _context = context;
            _callback = callback;
            _subscriptionType = subscriptionType;
            _category = category;
            _patientGuid = patientGuid;
        }

        internal void Invoke(NotificationContext context, string category, Guid? patientGuid, INotification notification, Guid? trackingId, NotificationScopeSelection? scopeSelection, string clientIdSender)
        {
            // Types must match exactly, so a notification of a derived type is rejected; with no
            // stored patient, any patient passes, null included.
            if (_context != context || _subscriptionType != notification.GetType() || (_category != "*" && _category != category) || (_patientGuid.HasValue && patientGuid != _patientGuid))
                return;

            _callback?.Invoke(category, notification, trackingId, scopeSelection, clientIdSender);
        }

        public void Dispose()
        {
            // Nulling the callback turns later Invoke calls into no-ops; each repeated Dispose
            // call raises Disposed again.
            _callback = null;
            RaiseDisposed();
        }

        internal event EventHandler Disposed;

        protected void RaiseDisposed()
        {
            Disposed?.Invoke(this, new EventArgs());
        }
    }
}
