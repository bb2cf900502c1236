using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Order;

namespace VelnoLin.Business.OrderManagement
{
    /// <summary>
    /// Creates, finds, stores and deletes the orders through the order data service. A new order
    /// waits in the front end's queue (<see cref="OrderState.Scheduled"/>); an order created for an
    /// import holds media already acquired (<see cref="OrderState.Acquired"/>). State changes and
    /// deletions are published as <see cref="OrderStateChangedEvent"/>.
    /// </summary>
    public class OrderManager : IOrderManager
    {
        private readonly Func<IOrderDataService> _orderDataService;
        private readonly Func<IMediaBaseDataService> _mediaBaseDataService;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly Func<IUserManager> _userManager;

        /// <param name="orderDataService">Reads and stores the orders.</param>
        /// <param name="mediaBaseDataService">Finds the media of the orders.</param>
        /// <param name="eventAggregator">Publishes the order state changes.</param>
        /// <param name="userManager">Finds the users stored with the orders; null: they are shown as stored.</param>
        public OrderManager(IOrderDataService orderDataService, IMediaBaseDataService mediaBaseDataService, IOwsEventAggregator eventAggregator, IUserManager userManager = null)
            : this(() => orderDataService, () => mediaBaseDataService, eventAggregator, () => userManager)
        {
            if (orderDataService == null) throw new ArgumentNullException(nameof(orderDataService));
        }

        /// <summary>
        /// Takes the services through functions called on each use, so the manager can be built before
        /// the data services are registered. The user manager function may return null.
        /// </summary>
        internal OrderManager(Func<IOrderDataService> orderDataService, Func<IMediaBaseDataService> mediaBaseDataService, IOwsEventAggregator eventAggregator, Func<IUserManager> userManager)
        {
            _orderDataService = orderDataService ?? throw new ArgumentNullException(nameof(orderDataService));
            _mediaBaseDataService = mediaBaseDataService ?? throw new ArgumentNullException(nameof(mediaBaseDataService));
            _eventAggregator = eventAggregator;
            _userManager = userManager ?? (() => null);
        }

        private IOrderDataService OrderData => _orderDataService() ?? throw new InvalidOperationException("No order data service is available.");

        private IMediaBaseDataService MediaData => _mediaBaseDataService() ?? throw new InvalidOperationException("No media data service is available.");

        public IOrderModel GetOrderModel(Guid orderGuid)
        {
            var order = OrderData.GetByGuid(orderGuid);
            if (order == null)
            {
                throw new OwsElementNotFoundException($"The order with guid={orderGuid} cannot be found.");
            }

            return CreateModel(order);
        }

        /// <summary>
        /// The orders waiting to be acquired (<see cref="OrderState.Scheduled"/>), oldest first.
        /// </summary>
        public IEnumerable<IOrderModel> GetOrdersForFrontend()
        {
            var query = new AndQueryList();
            query.AddQueryEntry(nameof(OrderDto.State), OrderState.Scheduled);

            return (OrderData.SearchOrders(query, 0, 0, false) ?? new List<OrderDto>())
                .Where(order => order != null && !order.IsDeleted && order.State == OrderState.Scheduled)
                .OrderBy(order => order.CreationTimeStamp)
                .Select(CreateModel)
                .ToList();
        }

        public IOrderModel TryGetOrderModelFromMediaGuid(Guid mediaGuid)
        {
            var orderKey = MediaData.TryGetOrderIdByGuid(mediaGuid);
            if (!orderKey.HasValue)
            {
                return null;
            }

            var order = OrderData.GetByKey(orderKey.Value);
            return order != null ? CreateModel(order) : null;
        }

        public IOrderModel CreateOrderModel(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType)
        {
            return CreateOrderModel(patientModel, orderMediaType, default(OrderExecutionMode));
        }

        public IOrderModel CreateOrderModel(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType, OrderExecutionMode executionMode)
        {
            return CreateNew(patientModel, orderMediaType, executionMode, OrderState.Scheduled, DateTime.Now);
        }

        /// <summary>
        /// A follow-up order keeps the patient data the earlier order was made with (pregnancy included).
        /// </summary>
        public IOrderModel CreateOrderModel(PatientSnapshot patient, IMediaBaseDescriptorModel orderMediaType, OrderExecutionMode executionMode)
        {
            if (patient == null) throw new ArgumentNullException(nameof(patient));
            if (orderMediaType == null) throw new ArgumentNullException(nameof(orderMediaType));

            var order = new OrderModel(new OrderDto
            {
                Guid = Guid.NewGuid(),
                CreationTimeStamp = DateTime.Now,
                State = OrderState.Scheduled,
                ExecutionMode = executionMode
            }, FindUser);
            order.OrderMediaType = orderMediaType;
            order.Patient = new PatientSnapshot(patient.Key, patient.Guid, patient.FirstName, patient.LastName, patient.BirthDate, patient.Sex)
            {
                IsPatientPregnant = patient.IsPatientPregnant,
                WeekOfPregnancy = patient.WeekOfPregnancy
            };
            return order;
        }

        public IOrderModel CreateOrderForImport(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType, bool isPatientPregnant)
        {
            var order = CreateNew(patientModel, orderMediaType, default(OrderExecutionMode), OrderState.Acquired, DateTime.Now);
            order.Patient.IsPatientPregnant = isPatientPregnant;
            return order;
        }

        public IOrderModel CreateOrderForImportExtended(DateTime creationTimeStamp, IMediaBaseDescriptorModel orderMediaType, IPatientModel patientModel,
            string patientLastName, bool isPatientPregnant, int weekOfPregnancy)
        {
            var order = CreateNew(patientModel, orderMediaType, default(OrderExecutionMode), OrderState.Acquired, creationTimeStamp);
            // The order keeps the last name the patient had when it was made (e.g. before a marriage).
            var patient = order.Patient;
            order.Patient = new PatientSnapshot(patient.Key, patient.Guid, patient.FirstName, string.IsNullOrEmpty(patientLastName) ? patient.LastName : patientLastName,
                patient.BirthDate, patient.Sex)
            {
                IsPatientPregnant = isPatientPregnant,
                WeekOfPregnancy = weekOfPregnancy > 0 ? weekOfPregnancy : (int?)null
            };
            return order;
        }

        /// <summary>
        /// Stores the order; storing a new order publishes its state, so the queues show it.
        /// </summary>
        public void SaveOrder(IOrderModel orderModel)
        {
            bool isNew = Store(orderModel);
            if (isNew)
            {
                Publish(new OrderEventData(orderModel.Guid, OrderEventAction.StateChanged, orderModel.State));
            }
        }

        /// <summary>
        /// Stores an order created for an import; nothing is published (it waits in no queue).
        /// </summary>
        public void ImportOrder(IOrderModel orderModel)
        {
            Store(orderModel);
        }

        public void SetOrderState(IOrderModel orderModel, OrderState orderState)
        {
            if (orderModel == null) throw new ArgumentNullException(nameof(orderModel));

            if (orderModel is OrderModel model)
            {
                model.State = orderState;
                model.AcceptStored(SaveAndReread(model.ToDto()));
            }
            else
            {
                var stored = OrderData.GetByGuid(orderModel.Guid)
                             ?? throw new OwsElementNotFoundException($"The order with guid={orderModel.Guid} cannot be found.");
                stored.State = orderState;
                OrderData.Save(stored);
            }

            Publish(new OrderEventData(orderModel.Guid, OrderEventAction.StateChanged, orderState));
        }

        /// <summary>
        /// Deletes a stored order that no medium was acquired for; false for an order not stored or
        /// one with media.
        /// </summary>
        public bool TryDeleteOrder(IOrderModel orderModel)
        {
            if (orderModel == null)
            {
                return false;
            }

            var stored = OrderData.GetByGuid(orderModel.Guid);
            if (stored == null)
            {
                return false;
            }

            var media = MediaData.SearchMediaByOrderIds(new List<int> { stored.Key });
            if (media != null && media.Any())
            {
                return false;
            }

            OrderData.Delete(stored.Key);
            Publish(new OrderEventData(orderModel.Guid, OrderEventAction.Delete));
            return true;
        }

        private OrderModel CreateNew(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType, OrderExecutionMode executionMode, OrderState state, DateTime creationTimeStamp)
        {
            if (patientModel == null) throw new ArgumentNullException(nameof(patientModel));
            if (orderMediaType == null) throw new ArgumentNullException(nameof(orderMediaType));

            var order = new OrderModel(new OrderDto
            {
                Guid = Guid.NewGuid(),
                CreationTimeStamp = creationTimeStamp,
                State = state,
                ExecutionMode = executionMode
            }, FindUser);
            order.OrderMediaType = orderMediaType;
            order.Patient = new PatientSnapshot(patientModel.Key, patientModel.Guid, patientModel.FirstName, patientModel.LastName, patientModel.BirthDate, patientModel.Sex);
            return order;
        }

        /// <summary>
        /// Stores the order; true if it was not stored before.
        /// </summary>
        private bool Store(IOrderModel orderModel)
        {
            if (orderModel == null) throw new ArgumentNullException(nameof(orderModel));

            if (orderModel is OrderModel model)
            {
                bool isNew = model.Key == 0;
                model.AcceptStored(SaveAndReread(model.ToDto()));
                return isNew;
            }

            var stored = OrderData.GetByGuid(orderModel.Guid);
            var dto = new OrderModel(stored ?? new OrderDto { Guid = orderModel.Guid, CreationTimeStamp = orderModel.CreationTimeStamp, ExecutionMode = orderModel.ExecutionMode })
            {
                Parent = orderModel.Parent,
                OrderMediaType = orderModel.OrderMediaType,
                Patient = orderModel.Patient,
                Reason = orderModel.Reason,
                RequestingStation = orderModel.RequestingStation,
                IndicatingDoctor = orderModel.IndicatingDoctor,
                RadiologyTech = (orderModel as IAccessRadiologyTech)?.RadiologyTech,
                ExternalOrderId = orderModel.ExternalOrderId,
                ExternalAccessionNumber = orderModel.ExternalAccessionNumber,
                ScanMode = orderModel.ScanMode,
                ClassicRegions = orderModel.ClassicRegions,
                State = orderModel.State
            }.ToDto();
            OrderData.Save(dto);
            return stored == null;
        }

        /// <summary>
        /// The data service stores without answering; the order is read again for the key it got.
        /// </summary>
        private OrderDto SaveAndReread(OrderDto order)
        {
            OrderData.Save(order);
            return order.Key != 0 ? order : OrderData.GetByGuid(order.Guid);
        }

        private OrderModel CreateModel(OrderDto order)
        {
            return new OrderModel(order, FindUser);
        }

        private IUserModel FindUser(UserDto user)
        {
            return user.Guid != Guid.Empty ? _userManager()?.GetUserModel(user.Guid) : null;
        }

        private void Publish(OrderEventData data)
        {
            _eventAggregator?.GetEvent<OrderStateChangedEvent>().Publish(data);
        }
    }
}
