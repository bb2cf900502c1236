/*
 * Groups the selected device, accepted order, embedded WPF view and a go-back callback into one
 * object whose properties are set only by the constructor.
 */
using VelnoLin.Business.DeviceManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using System;
using System.Windows;

namespace Evvovik.Exposure.Client.ViewModels
{
    public class ProgramViewModelCtorArgs
    {
        public IDeviceModel SelectedDevice { get; private set; }
        public IAcceptedOrderSource SelectedOrder { get; private set; }
        public FrameworkElement EmbeddedView { get; private set; }
        /// <summary>
        /// Takes a scheduled order source, a different type from the accepted order held in
        /// SelectedOrder.
        /// </summary>
        public Action<IScheduledOrderSource> Goback { get; private set; }

        /// <summary>
        /// Stores every argument as given, with no null checks.
        /// </summary>
        public ProgramViewModelCtorArgs(IDeviceModel selectedDevice, IAcceptedOrderSource selectedOrder, FrameworkElement embeddedView, Action<IScheduledOrderSource> goback)
        {
            SelectedDevice = selectedDevice;
            SelectedOrder = selectedOrder;
            EmbeddedView = embeddedView;
            Goback = goback;
        }
    }
}
