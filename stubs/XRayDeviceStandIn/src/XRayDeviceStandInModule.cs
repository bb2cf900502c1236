// Stands in for the driver installation of an X-ray unit at this station: the module stores the descriptor of the
// media the unit acquires when none of its name is stored (as a unit's installation brings its media descriptors), and
// makes the stand-in X-ray device known to the station's device manager, as the import module does with its import
// device. The configuration (appSettings of the program) may name the image file (XRayStandIn.ImageFile, relative to
// the program's folder) and the kind of media (XRayStandIn.Media); else the placeholder image beside this assembly and
// "XRay2D.Intraoral" (the intraoral exposure shortcut's media) are taken.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Modularity;

namespace XRayDeviceStandIn
{
    [OwsModule(ModuleName = "XRayDeviceStandIn", IsLegacy = false)]
    public class XRayDeviceStandInModule : OwsModuleBase
    {
        public override void OnInitialization(IOwsContainer container)
        {
            var settings = ConfigurationManager.AppSettings;
            var descriptorManager = container.Resolve<IMediaBaseDescriptorManager>();
            var media = settings["XRayStandIn.Media"] ?? "XRay2D.Intraoral";
            if (descriptorManager.TryGetByLogicalName(media) == null)
            {
                // A 2D X-ray image taken inside the mouth (classic take type "XI"); named by its logical name.
                descriptorManager.SaveMediaBaseDescriptorModel(descriptorManager.CreateMediaBaseDescriptorModel(media, MediaCategory.RasterImage,
                    MediaClassification.IntraoralXRay, true, true, new List<MediaDescriptorLocalization>(), "XI", null));
            }

            var device = new XRayStandInDevice(descriptorManager, container.Resolve<IMediaFactory>(),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["XRayStandIn.ImageFile"] ?? "XRayStandIn.png"), media);
            container.Resolve<IDeviceManager>().RegisterDevice(device);
        }
    }
}
