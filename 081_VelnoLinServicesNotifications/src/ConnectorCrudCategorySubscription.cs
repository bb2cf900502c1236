/*
 * Wraps a disposable subscription with the type it serves and, from the second constructor only, a
 * CRUD category, which otherwise stays null; disposing releases the wrapped subscription and drops
 * the reference.
 */
using VelnoLin.Services.Notifications.Contract;
using System;
namespace VelnoLin.Services.Notifications;
internal class ConnectorCrudCategorySubscription : IDisposable
{
    private object? _subscription;
    internal ConnectorCrudCategorySubscription(IDisposable subscription, Type subscriptionType)
    {
        _subscription = subscription;
        SubscriptionType = subscriptionType;
    }
    internal ConnectorCrudCategorySubscription(IDisposable subscription, Type subscriptionType, CrudCategory category)
    {
        _subscription = subscription;
        SubscriptionType = subscriptionType;
        CrudCategory = category;
    }
    internal Type SubscriptionType { get; }
    internal CrudCategory? CrudCategory { get; }
    public void Dispose()
    {
        ((IDisposable?)_subscription)?.Dispose();
        // Clearing the field makes any later Dispose call do nothing.
        _subscription = null;
    }
}
