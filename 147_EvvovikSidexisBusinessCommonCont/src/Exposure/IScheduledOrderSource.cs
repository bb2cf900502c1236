/*
 * Scheduled state of an order source. Accepting it for a patient and a media descriptor returns
 * the accepted state, and CanBeUsedWith tests a device.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    using VelnoLin.Business.DeviceManagement.Contracts;
    using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
    using VelnoLin.Business.PatientManagement.Contracts;

    public interface IScheduledOrderSource : IOrderSource
    {
        IAcceptedOrderSource AcceptOrder(IPatientModel currentPatientModel, IMediaBaseDescriptorModel descriptor);

        bool CanBeUsedWith(IDeviceModel deviceModel);
    }
}
