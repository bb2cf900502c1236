// Stands in for the driver installation of an X-ray unit at this station: the module makes the stand-in X-ray device
// known to the station's device manager, as the import module does with its import device. The configuration
// (appSettings of the program) may name the image file (XRayStandIn.ImageFile, relative to the program's folder) and
// the kind of media (XRayStandIn.Media); else the placeholder image beside this assembly and "XRay2D" are taken.
using System;
using System.Configuration;
using System.IO;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace XRayDeviceStandIn
{
    [OwsModule(ModuleName = "XRayDeviceStandIn", IsLegacy = false)]
    public class XRayDeviceStandInModule : OwsModuleBase
    {
        public override void OnInitialization(IOwsContainer container)
        {
            var settings = ConfigurationManager.AppSettings;
            var device = new XRayStandInDevice(container.Resolve<IMediaBaseDescriptorManager>(), container.Resolve<IMediaFactory>(),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["XRayStandIn.ImageFile"] ?? "XRayStandIn.png"),
                settings["XRayStandIn.Media"] ?? "XRay2D");
            container.Resolve<IDeviceManager>().RegisterDevice(device);
        }
    }
}
