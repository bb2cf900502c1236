/*
 * Exposes a device model to the view by handing the logger and model to the base class and passing
 * two model values through unchanged.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Presentation.DeviceManagement;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Exposure.Client.ViewModels
{
    public class DeviceViewModel : DeviceViewModelBase<IDeviceModel>
    {
        public DeviceViewModel(ILoggerService loggerService, IDeviceModel deviceModel)
            : base(loggerService, deviceModel)
        {
        }
        public bool IsXRayDevice => Model.IsXRayDevice;

        /// <summary>
        /// The value is read from the model on each access, and a null count passes straight
        /// through.
        /// </summary>
        public int? ItemCount => Model.ItemCount;
    }
}
