/*
 * Specializes NotificationSubscription for string categories, passing the context, categories,
 * patient filter and callback through, with the all-categories flag fixed to false.
 */
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Generic;
namespace VelnoLin.Services.Notifications;
internal class CategoriesNotificationSubscription<TDto, TObserver>(NotificationContext context, IEnumerable<string> categories, Guid? patientGuid, EventHandler<NotificationEventArgs<TDto, string>> callbackAction) : NotificationSubscription<TDto, string>(context, categories, false, patientGuid, callbackAction) where TDto : class, INotification;
