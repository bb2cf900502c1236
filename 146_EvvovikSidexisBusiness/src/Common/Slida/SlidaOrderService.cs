using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Sidexis.Business.Common.Slida
{
    /// <summary>
    /// The station's x-ray orders for the SLIDA X tokens: the token's order number is the order's external order
    /// id, its image type (a classic take type) the kind of media ordered. An order to accept automatically is
    /// processed as the home screen's orders are; any other is shown in the home screen.
    /// </summary>
    public class SlidaOrderService : ISlidaOrderService
    {
        private readonly IOrderManager _orderManager;
        private readonly IOrderDataService _orderDataService;
        private readonly IPatientManager _patientManager;
        private readonly IMediaBaseDescriptorManager _descriptorManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly Func<IOrderProcessor> _orderProcessor;

        public SlidaOrderService(IOrderManager orderManager, IOrderDataService orderDataService, IPatientManager patientManager,
            IMediaBaseDescriptorManager descriptorManager, IWorkflowManager workflowManager, IUIDispatcherContext uiDispatcherContext,
            Func<IOrderProcessor> orderProcessor)
        {
            _orderManager = orderManager;
            _orderDataService = orderDataService;
            _patientManager = patientManager;
            _descriptorManager = descriptorManager;
            _workflowManager = workflowManager;
            _uiDispatcherContext = uiDispatcherContext;
            _orderProcessor = orderProcessor;
        }

        public IEnumerable<long> GetAlreadyExistingExternalOrders(IEnumerable<long> orderNumbers)
        {
            var numbers = orderNumbers.ToList();
            return numbers.Any() ? FindOrders(numbers).Select(order => order.ExternalOrderId).Distinct().ToList() : numbers;
        }

        public void ShowOrderInHomeScreenIfAlreadyProcessed(long orderNumber)
        {
            var order = FindOrders(new List<long> { orderNumber }).FirstOrDefault();
            if (order != null)
            {
                ShowInHomeScreen(order.Guid);
            }
        }

        public Guid FindOrCreateOrderByXtoken(Guid patientId, IXToken token)
        {
            var orderNumber = long.Parse(token.OrderNumber);
            var existing = FindOrders(new List<long> { orderNumber }).FirstOrDefault();
            if (existing != null)
            {
                return existing.Guid;
            }

            var descriptor = _descriptorManager.GetByLogicalName(DDMediaTypeConverter.TryGetLogicalNameForClassicTakeType(token.ImageType, null));
            var order = _orderManager.CreateOrderModel(_patientManager.GetPatientModel(patientId), descriptor);
            order.ExternalOrderId = orderNumber;
            order.Reason = token.Reason;
            _orderManager.SaveOrder(order);
            return order.Guid;
        }

        public void ProcessXRayOrder(Guid orderId, IXToken token)
        {
            if (!token.IsAutoAccept)
            {
                ShowInHomeScreen(orderId);
                return;
            }

            _uiDispatcherContext.Invoke(() => _orderProcessor().ProcessOrderSafe(_orderManager.GetOrderModel(orderId), true));
        }

        private IList<OrderDto> FindOrders(List<long> orderNumbers)
        {
            return _orderDataService.SearchOrders(new QueryList().AddQueryEntry(nameof(OrderDto.ExternalOrderId), orderNumbers, QueryOperator.InList), 0, 0, false);
        }

        private void ShowInHomeScreen(Guid orderId)
        {
            SlidaWorkflowService.Perform<HomeWorkflowStep, HomePayload>(_workflowManager, _uiDispatcherContext, new HomePayload(orderId));
        }
    }
}
