/*
 * Builds follow-up orders from an already accepted order, using that source order's descriptor,
 * reason and regions as they were at construction. BuildFreshOrder deletes any earlier follow-up
 * and creates a new order for the same patient. It copies the source's external identifiers, scan
 * mode and doctor, saves the order and sets it to Accepted. ShouldBeDeleted re-reads the source
 * order and reports true unless it is Released or Finished. ReleaseOrder and AcceptOrder return
 * the instance unchanged.
 */
namespace Evvovik.Exposure.Client.OrderSource;

using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;

using System;
using System.Collections.Generic;

internal class ContinuingOrderSource : OrderSourceBase, IScheduledOrderSource
{
    private readonly IMediaBaseDescriptorModel _originalDescriptor;
    private readonly string _originalReason;
    private readonly List<string> _originalRegions;
    private IOrderModel _continuingSourceOrder;
    private readonly object _lockobject;

    /// <summary>
    /// Keeps what the accepted order was started with, so a fresh follow-up order can be built from it;
    /// the source has no order of its own until <see cref="BuildFreshOrder"/>.
    /// </summary>
    public ContinuingOrderSource(IOrderManager orderManager, IAcceptedOrderSource acceptedOrder)
        : base(orderManager)
    {
        _lockobject = new object();
        _continuingSourceOrder = acceptedOrder.OrderModel;
        _originalDescriptor = _continuingSourceOrder.OrderMediaType;
        _originalReason = _continuingSourceOrder.Reason;
        // The list is copied, so later changes to the source order's regions don't reach
        // follow-ups. A null list becomes empty.
        _originalRegions = new List<string>(_continuingSourceOrder.ClassicRegions ?? new List<string>());
    }

    public override bool IsCompatibleToFmx => false;

    public override IScheduledOrderSource ReleaseOrder()
    {
        return this;
    }

    public bool CanBeUsedWith(IDeviceModel deviceModel)
    {
        return deviceModel.CheckAvailability(OrderModel);
    }

    public IAcceptedOrderSource AcceptOrder(IPatientModel currentPatientModel, IMediaBaseDescriptorModel descriptor)
    {
        return this;
    }

    public bool ShouldBeDeleted()
    {
        // A Released source answers false without a reload. Otherwise the model is fetched again
        // by Guid, so the check sees its stored state: Accepted gives true, Finished gives false.
        if (_continuingSourceOrder.State == OrderState.Released)
        {
            return false;
        }

        _continuingSourceOrder = OrderManager.GetOrderModel(_continuingSourceOrder.Guid);

        if (_continuingSourceOrder.State == OrderState.Released)
        {
            return false;
        }

        return _continuingSourceOrder.State != OrderState.Finished;
    }

    public void Clear()
    {
        if (OrderModel != null)
        {
            // Removes the follow-up order from a previous build. The source order is not touched
            // here.
            OrderManager.TryDeleteOrder(OrderModel);

            OrderModel = null;
        }
    }

    public void BuildFreshOrder()
    {
        Clear();

        // Uses the descriptor captured at construction rather than the source order's current one,
        // together with the default execution mode.
        var newOrder = OrderManager.CreateOrderModel(_continuingSourceOrder.Patient, _originalDescriptor, default(OrderExecutionMode));

        newOrder.ExternalOrderId = _continuingSourceOrder.ExternalOrderId;
        newOrder.ExternalAccessionNumber = _continuingSourceOrder.ExternalAccessionNumber;
        newOrder.ScanMode = _continuingSourceOrder.ScanMode;
        newOrder.IndicatingDoctor = _continuingSourceOrder.IndicatingDoctor;
        ((ClassicRegionCollection)newOrder.ClassicRegions).AddRange(_originalRegions);
        newOrder.Reason = _originalReason;
        OrderModel = newOrder;
        OrderModel.RequestingStation = Environment.MachineName;

        // Saved before the Accepted transition, so the station stamp and copied fields are stored
        // with the order.
        OrderManager.SaveOrder(OrderModel);

        OrderManager.SetOrderState(OrderModel, OrderState.Accepted);
    }
}
