// Stands in for an X-ray unit with its acquisition driver (hardware this station lacks), offered to the exposure as a
// legacy device (IDeviceModelEx): an acquisition reads the image file named in the configuration as a 2D X-ray of the
// order's kind of media, stores it for the patient through the media models and hands it back to the exposure.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FreeImageAPI;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Order;

namespace XRayDeviceStandIn
{
    public class XRayStandInDevice : IDeviceModelEx
    {
        private readonly IMediaBaseDescriptorManager _descriptorManager;
        private readonly IMediaFactory _mediaFactory;
        private readonly string _imageFile;
        private readonly string _mediaLogicalName;

        /// <param name="imageFile">The image every acquisition returns.</param>
        /// <param name="mediaLogicalName">The kind of media (descriptor) the device acquires.</param>
        public XRayStandInDevice(IMediaBaseDescriptorManager descriptorManager, IMediaFactory mediaFactory, string imageFile, string mediaLogicalName)
        {
            _descriptorManager = descriptorManager;
            _mediaFactory = mediaFactory;
            _imageFile = imageFile;
            _mediaLogicalName = mediaLogicalName;
        }

        // The device's properties never change.
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        public string Name => "X-ray stand-in";

        public string Location => Environment.MachineName;

        public bool IsXRayDevice => true;

        public bool UseWholeSpaceForAcquisitionView => false;

        public DeviceStatus CurrentState => new DeviceStatus(DeviceState.Ok);

        public int? ItemCount => null;

        public bool CheckAvailability(IOrderModel orderModel) => true;

        public bool SupportsScanMode(ScanMode scanMode) => scanMode == ScanMode.Standard;

        public IEnumerable<IMediaBaseDescriptorModel> GetSupportedMedia() => new[] { GetDefaultMedia() }.Where(descriptor => descriptor != null);

        public IMediaBaseDescriptorModel GetDefaultMedia() => _descriptorManager.TryGetByLogicalName(_mediaLogicalName);

        public int GetRequiredSpace(string mediaDescriptorLogicalName) => 0;

        /// <summary>
        /// Acquires on a thread of its own, as a unit does, and calls back from there: the stored image, or the order
        /// when the image can't be read or stored.
        /// </summary>
        public void DoScanWithCallbacks(IOrderModel order, IPatientModel patient, Action<IList<Tuple<IMediaBaseModel, Guid>>, string> finished, Action<IOrderModel> cancelled, bool isViewsetAcquisition)
        {
            Task.Run(() =>
            {
                IRasterImageModel image;
                try
                {
                    image = Acquire(order, patient);
                }
                catch
                {
                    cancelled(order);
                    throw;
                }

                finished(new List<Tuple<IMediaBaseModel, Guid>> { Tuple.Create((IMediaBaseModel)image, image.RootNode.Guid) }, null);
            });
        }

        private IRasterImageModel Acquire(IOrderModel order, IPatientModel patient)
        {
            var image = _mediaFactory.CreateMediaModel<IRasterImageModel>(order.OrderMediaType?.LogicalName ?? _mediaLogicalName);
            using (var stream = File.OpenRead(_imageFile))
            using (var bitmap = new FreeImageBitmap(stream))
            {
                FreeImageWriter.SetImageOrientationToTopLeft(bitmap, FreeImageReader.GetOrientation(bitmap));
                var pixels = bitmap.LoadRasterImageDataAndHeader();
                image.Import(pixels.PixelData, pixels.Header, null);
            }

            image.RootNode.SetPatient(patient);
            foreach (var stored in image.RootNode.SaveTree())
            {
                stored.CreateOrRefreshPreviewImage();
            }

            return image;
        }
    }
}
