/*
 * Specializes NotificationSubscription for CrudCategory values, fixing the context to
 * NotificationContext.Crud and the all-categories flag to false, and forwarding categories,
 * patient filter and callback.
 */
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Generic;
namespace VelnoLin.Services.Notifications;
internal class CrudCategoriesNotificationSubscription<TDto>(IEnumerable<CrudCategory> categories, Guid? patientGuid, EventHandler<NotificationEventArgs<TDto, CrudCategory>> callbackAction) : NotificationSubscription<TDto, CrudCategory>(NotificationContext.Crud, categories, false, patientGuid, callbackAction) where TDto : class, INotification;
