/*
 * Receives ImportFinishedNotification messages and passes them on to callbacks registered through
 * RegisterForImportFinished. Registrations live in one list, and every access locks on that list.
 * Registering adds an entry, and disposing the returned handle removes it. For each notification
 * the handler takes a copy of the list sorted by Order and builds one ImportInfo. It calls every
 * callback in that order, then runs HandleSlida and HandleSnapshotGeneration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Sidexis.Business.Common.Import
{
    public partial class ImportNotificationHandler : IImportFinishedRegistrar
    {
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILogger _logger;
        private readonly List<ImportHandlerFinishedHandlerArgs> _registrations = new List<ImportHandlerFinishedHandlerArgs>();
        /// <summary>
        /// The sender's client id, compared with the notification's ClientGuid to tell whether this
        /// client sent the import request.
        /// </summary>
        private readonly Guid _notficationClientGuid;
        private readonly IMediaManager _mediaManager;

        public ImportNotificationHandler(
            ILoggerService loggerService,
            IOwsEventAggregator eventAggregator, 
            INotificationReceiver notificationReceiver, 
            INotificationSender notficationSender, 
            IMediaManager mediaManager)
        {
            _eventAggregator = eventAggregator;
            _mediaManager = mediaManager;
            _logger = loggerService.GetLogger(GetType());

            _notficationClientGuid = notficationSender.ClientGuid;
            
            // Subscribes during construction, so notifications can arrive before any callback has
            // been registered; those are then only logged and passed to the two trailing steps.
            notificationReceiver.RegisterFor<ImportFinishedNotification>(HandleImportFinishedNotification);
        }

        public IDisposable RegisterForImportFinished(Action<ImportInfo> onImportFinished, RegistrationOrder order)
        {
            var item = new ImportHandlerFinishedHandlerArgs(onImportFinished, order);
            lock (_registrations)
            {
                _registrations.Add(item);
            }

            // The handle removes this exact item by reference, so registering the same callback
            // twice gives two independent entries, each removed by its own handle.
            return new DisposableHandle(() =>
            {
                lock (_registrations)
                {
                    _registrations.Remove(item);
                }
            });
        }
        
        private void HandleImportFinishedNotification(ImportFinishedNotification notification)
        {
            _logger.Info($"Received ImportFinishedNotification: {notification}");

            List<ImportHandlerFinishedHandlerArgs> ordered;
            lock (_registrations)
            {
                // Sorting into a new list inside the lock lets callbacks run outside it, so a
                // callback can register or dispose without changing the list during iteration.
                // OrderBy is stable, so entries with equal Order keep their registration order.
                ordered = _registrations.OrderBy(registration => registration.Order).ToList();
            }

            // The first two flags compare the requesting station with this machine name and the
            // sending client with this client's id.
            var info = new ImportInfo(notification.RequestingStation == Environment.MachineName, notification.ClientGuid == _notficationClientGuid, notification.WasBackgroundImport, notification.MediaInfos, notification.PatientGuid);

            foreach (var registration in ordered)
            {
                _logger.Warn($"Calling registration {registration.OnImportFinished}");
                registration.OnImportFinished(info);
            }

            _logger.Warn($"Calling HandleSlida");
            HandleSlida(notification);

            _logger.Warn("Calling HandleSnapshotGeneration");
            HandleSnapshotGeneration(notification);
        }
    }
}
