using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;

namespace Evvovik.ImportModule.Device
{
    /// <summary>
    /// The file import offered as a device of this station: acquiring with it opens the file selection,
    /// and the chosen files go through the import wizard. The acquisition itself brings no media, so
    /// the round is ended as cancelled once the dialog has been handled.
    /// </summary>
    public class ImportDevice : IDeviceModelEx
    {
        private readonly SelectFilesModel _selectFilesModel;

        public ImportDevice(SelectFilesModel selectFilesModel)
        {
            _selectFilesModel = selectFilesModel ?? throw new ArgumentNullException(nameof(selectFilesModel));
        }

        // The device's properties never change.
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        public string Name => Resources.Properties.Resources.ImportItem;

        /// <summary>The import reads files reachable from this station.</summary>
        public string Location => Environment.MachineName;

        public bool IsXRayDevice => false;

        public bool UseWholeSpaceForAcquisitionView => false;

        public DeviceStatus CurrentState => new DeviceStatus(DeviceState.Ok);

        public int? ItemCount => null;

        public bool CheckAvailability(IOrderModel orderModel)
        {
            return true;
        }

        public bool SupportsScanMode(ScanMode scanMode)
        {
            return scanMode == ScanMode.Standard;
        }

        /// <summary>
        /// The media types come from the files, not from the device, so none is offered up front.
        /// </summary>
        public IEnumerable<IMediaBaseDescriptorModel> GetSupportedMedia()
        {
            return Enumerable.Empty<IMediaBaseDescriptorModel>();
        }

        public IMediaBaseDescriptorModel GetDefaultMedia()
        {
            return null;
        }

        public int GetRequiredSpace(string mediaDescriptorLogicalName)
        {
            return 0;
        }

        public void DoScanWithCallbacks(IOrderModel order, IPatientModel patient, Action<IList<Tuple<IMediaBaseModel, Guid>>, string> finished, Action<IOrderModel> cancelled, bool isViewsetAcquisition)
        {
            var dispatcher = Application.Current?.Dispatcher;

            if (dispatcher == null || dispatcher.CheckAccess())
            {
                _selectFilesModel.OpenDialog();
            }
            else
            {
                dispatcher.Invoke(() => _selectFilesModel.OpenDialog());
            }

            // The import stores its media itself (with the registered patient), so the order of this
            // acquisition is handed back unused.
            cancelled?.Invoke(order);
        }
    }
}
