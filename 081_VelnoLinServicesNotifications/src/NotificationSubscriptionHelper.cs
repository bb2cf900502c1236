namespace VelnoLin.Services.Notifications
{
    using NotificationSubscriptionRequest = VelnoLin.Services.Notifications.Contract.NotificationSubscriptionRequest;

    /// <summary>
    /// Represents a notification subscription helper class.
    /// </summary>
    internal static class NotificationSubscriptionHelper
    {
        /// <summary>
        /// Creates a <see cref="NotificationSubscription"/> object from a <see cref="NotificationSubscriptionRequest{TDto,TCategory}"/>.
        /// </summary>
        /// <param name="request">The <see cref="NotificationSubscriptionRequest"/> from which to create the <see cref="NotificationSubscription"/> object.</param>
        /// <typeparam name="TDto">The type of the object that is to be transferred.</typeparam>
        /// <typeparam name="TCategory">The type of the category.</typeparam>
        /// <returns>The created <see cref="NotificationSubscription"/> object.</returns>
        internal static NotificationSubscription ToNotificationSubscription<TDto, TCategory>(
            this VelnoLin.Services.Notifications.Contract.NotificationSubscriptionRequest<TDto, TCategory> request)
            where TDto : class, VelnoLin.Services.Notifications.Contract.INotification
            => new NotificationSubscription<TDto, TCategory>(
                request.Context,
                request.Categories,
                request.SubscribeForAllCategories,
                request.PatientGuid,
                request.CallbackAction);
    }
}
