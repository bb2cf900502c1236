using System;
using System.Collections.Generic;

using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// Class which represents a subscription.
    /// </summary>
    internal abstract class NotificationSubscription
    {
        private readonly NotificationContext _context;
        /// <summary>
        /// Assigned once per instance, so every subscription gets its own Id even when type,
        /// context and patient are the same.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();
        /// <summary>
        /// A null value means the subscription is not tied to any one patient.
        /// </summary>
        private readonly Guid? _patientGuid;

        /// <summary>
        /// The type of the notification which should be received.
        /// </summary>
        internal abstract Type Type
        {
            get;
        }

        /// <summary>
        /// Is the subscription for all categories?
        /// </summary>
        internal abstract bool ForAllCategories
        {
            get;
        }

        /// <summary>
        /// Get the subscription parameters.
        /// </summary>
        /// <param name="context">Context of the notification manager the subscription belongs to</param>
        /// <param name="notificationType">Type of the notification the subscription belongs to</param>
        /// <param name="subscribedCategories">List of subscribed categories</param>
        /// <param name="allCategories">Is the subscription for all categories?</param>
        /// <param name="subscribedPatients">List of subscribed patients</param>
        /// <param name="allPatients">Is the subscription for all patients?</param>
        internal abstract void GetSubscriptionParameters(
            NotificationContext context,
            Type notificationType,
            List<string> subscribedCategories,
            ref bool allCategories,
            List<Guid> subscribedPatients,
            ref bool allPatients);

        /// <summary>
        /// Invoke the event handler with the specified parameters.
        /// </summary>
        /// <param name="sender">Sender which has sent the notification.</param>
        /// <param name="category">Category with which the notification has been sent.</param>
        /// <param name="message">Notification itself.</param>
        /// <param name="trackingId">The tracking Id of the notification</param>
        /// <param name="clientIdSender">The ClientId of the sender</param>
        internal abstract void Invoke(object sender, string category, INotification message, Guid? trackingId, string clientIdSender);

        /// <summary>
        /// Try to get the categories for this notification
        /// </summary>
        internal abstract List<string> GetCategories();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context of the notification manager owning this subscription</param>
        /// <param name="patientGuid">The PatientGuid for the subscription</param>
        internal NotificationSubscription(NotificationContext context, Guid? patientGuid)
        {
            // Context and patient are fixed at construction and cannot change afterwards, so Id,
            // Context and PatientGuid stay stable for as long as the subscription is held.
            _context = context;
            _patientGuid = patientGuid;
        }

        /// <summary>
        /// The context of the subscription
        /// </summary>
        internal NotificationContext Context
        {
            get
            {
                return _context;
            }
        }

        /// <summary>
        /// The ID of the subscription used for identification and unsubscribe.
        /// </summary>
        internal Guid Id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// An optional, nullable patientGuid.
        /// </summary>
        internal Guid? PatientGuid
        {
            get
            {
                return _patientGuid;
            }
        }
    }
}
