using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace Evvovik.Api.Common.V1.Internal.Device
{
    /// <summary>
    /// What the devices of add-ons of the first API version are built with: the second version's arguments.
    /// </summary>
    internal class WrappingDeviceModelDiArgs : V2.Internal.Device.WrappingDeviceModelDiArgs
    {
        public WrappingDeviceModelDiArgs(IMediaBaseDescriptorManager mediaBaseDescriptorManager)
            : base(mediaBaseDescriptorManager)
        {
        }
    }
}
