/*
 * Records one connector-level subscription: the disposable handle plus its notification type,
 * context, optional patient filter, and either a single category or all categories. The
 * constructor used fixes the mode, so ForAllCategories and Category always agree; disposing
 * releases the handle and clears it so repeat calls do nothing.
 */
using VelnoLin.Services.Notifications.Contract;
using System;
namespace VelnoLin.Services.Notifications;
internal class ConnectorSubscription : IDisposable
{
    private object? _subscription;
    private readonly string? _category;
    private readonly Type _type;
    private readonly bool _forAllCategories;
    private readonly Guid? _patientGuid;
    private readonly NotificationContext _context;
    /// <summary>
    /// With no category argument the subscription covers every category, and Category stays null.
    /// </summary>
    internal ConnectorSubscription(NotificationContext context, IDisposable subscription, Type subscriptionType, Guid? patientGuid)
    {
        _subscription = subscription;
        _type = subscriptionType;
        _forAllCategories = true;
        _context = context;
        _patientGuid = patientGuid;
    }
    internal ConnectorSubscription(NotificationContext context, IDisposable subscription, Type subscriptionType, string category, Guid? patientGuid)
    {
        _subscription = subscription;
        _type = subscriptionType;
        _forAllCategories = false;
        _category = category;
        _patientGuid = patientGuid;
        _context = context;
    }
    internal string? Category => _category;
    internal Type SubscriptionType => _type;
    internal bool ForAllCategories => _forAllCategories;
    internal Guid? PatientGuid => _patientGuid;
    internal NotificationContext Context => _context;
    public void Dispose()
    {
        ((IDisposable?)_subscription)?.Dispose();
        _subscription = null;
    }
}
