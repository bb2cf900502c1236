using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// A device driven by the legacy acquisition (its own dialogs, no embedded view).
    /// </summary>
    public interface IDeviceModelEx : IDeviceModel
    {
        /// <summary>
        /// Acquires for the order of the patient. When done, <paramref name="finished"/> gets the
        /// acquired media (each with the guid of the media it belongs to) and the type of the
        /// workspace proposed to show them; a cancelled acquisition calls
        /// <paramref name="cancelled"/> with the order instead.
        /// </summary>
        void DoScanWithCallbacks(IOrderModel order, IPatientModel patient, Action<IList<Tuple<IMediaBaseModel, Guid>>, string> finished, Action<IOrderModel> cancelled, bool isViewsetAcquisition);
    }
}
