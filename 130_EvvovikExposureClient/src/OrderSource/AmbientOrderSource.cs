/*
 * Wraps an existing order so the exposure client can offer it, accept it for this workstation and
 * hand it back. TryBuild refreshes the order through the order manager first and yields null when
 * that refresh fails. AcceptOrder stamps this machine's name and saves before switching to
 * Accepted. ReleaseOrder clears that stamp and steers the order back to Scheduled.
 */
namespace Evvovik.Exposure.Client.OrderSource;

using VelnoLin.Utils;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Order;

using System;

internal class AmbientOrderSource : OrderSourceBase, IAmbientOrderSource
{
    private readonly string mediaTypeName;

    public string MediaTypeName => mediaTypeName;

    public IOrderModel OriginalOrder => OrderModel;

    /// <summary>
    /// Recomputed on each read from the creation time stamp. Bound views only update when
    /// RefreshDeltaTime raises the change notification.
    /// </summary>
    public string DeltaTime => (DateTime.Now - OrderModel.CreationTimeStamp).TimeString();

    public override bool IsCompatibleToFmx => true;

    private bool continueWithRetake;
    public bool ContinueWithRetake
    {
        get => continueWithRetake;
        set => continueWithRetake = value;
    }

    public static AmbientOrderSource TryBuild(
        IMediaDescriptorNameResolver mediaDescriptorNameResolver, IOrderManager orderManager, IOrderModel orderModel,
        bool continueWithRetake = false)
    {
        // A failed refresh means the order can't be offered, so the caller gets null instead of an
        // instance.
        return !orderManager.TryRefreshOrderInternal(orderModel)
            ? null
            : new AmbientOrderSource(mediaDescriptorNameResolver, orderManager, orderModel, continueWithRetake);
    }


    private AmbientOrderSource(IMediaDescriptorNameResolver mediaDescriptorNameResolver, IOrderManager orderManager, IOrderModel orderModel, bool continueWithRetake)
    : base(orderManager)
    {
        OrderModel = orderModel;
        // The short name is resolved once here and isn't updated if the order's media type changes
        // later.
        this.mediaTypeName = mediaDescriptorNameResolver.ShortName(OrderModel.OrderMediaType);
        this.ContinueWithRetake = continueWithRetake;
    }

    public override IScheduledOrderSource ReleaseOrder()
    {
        this.OrderModel.RequestingStation = null;

        // Refreshing after clearing the station lets the state check below see the order's current
        // state.
        this.OrderManager.TryRefreshOrderInternal(this.OrderModel);

        var state = this.OrderModel.State;
        // Released passes through Accepted on its way to Scheduled. Any other state than Accepted
        // or Released is left as it is.
        if (state == OrderState.Accepted)
        {
            this.OrderManager.SetOrderState(this.OrderModel, OrderState.Scheduled);
        }
        else if (state == OrderState.Released)
        {
            this.OrderManager.SetOrderState(this.OrderModel, OrderState.Accepted);
            this.OrderManager.SetOrderState(this.OrderModel, OrderState.Scheduled);
        }

        return this;
    }

    public bool CanBeUsedWith(IDeviceModel deviceModel)
    {
        return deviceModel.CheckAvailability(OrderModel);
    }

    public IAcceptedOrderSource AcceptOrder(IPatientModel currentPatientModel, IMediaBaseDescriptorModel descriptor)
    {
        this.OrderModel.RequestingStation = Environment.MachineName;

        IUserModel doctor = null;
        // The indicating doctor is replaced only when a patient is given and has an attending
        // doctor. Otherwise the order keeps its current one.
        if (currentPatientModel != null)
        {
            doctor = currentPatientModel.TryGetAttendingDoctor();
        }

        if (doctor != null)
        {
            this.OrderModel.IndicatingDoctor = doctor;
        }

        this.OrderManager.SaveOrder(this.OrderModel);

        this.OrderManager.SetOrderState(this.OrderModel, OrderState.Accepted);

        return this;
    }

    public void RefreshDeltaTime()
    {
        this.RaisePropertyChanged(nameof(DeltaTime));
    }

}
