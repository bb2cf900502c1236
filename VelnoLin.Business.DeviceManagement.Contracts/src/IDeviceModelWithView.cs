using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// A device that acquires through a view of its own.
    /// </summary>
    public interface IDeviceModelWithView : IDeviceModel
    {
        /// <summary>An acquisition for the order of the patient.</summary>
        IDeviceAcquisitionContext CreateContext(IOrderModel order, IPatientModel patient);

        /// <summary>
        /// An acquisition into a viewset: the images go into the viewset scan (null for a new
        /// viewset), starting at the zero-based order position.
        /// </summary>
        IDeviceAcquisitionContext CreateViewsetContext(IOrderModel order, IPatientModel patient, IScanModel viewsetScan, int orderPosition);
    }
}
