/*
 * Holds one device's acquisition context and a single wrapper view whose content is swapped in
 * when a context is created. CreateInnerContext asks the registration's factory for a context,
 * puts its view into the wrapper, then publishes the context. Dispose disposes the current
 * context, or does nothing if none exists yet.
 */
using System;
using System.Windows;
using Evvovik.Api.Common.V2.Device;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.Device
{
    internal class AcquisitionScope : IDisposable
    {
        private readonly DeviceRegistration _deviceRegistration;
        private readonly WrappingDeviceView _wrappingView;
        private IAcquisitionContext _context;

        public AcquisitionScope(DeviceRegistration deviceRegistration)
        {
            _deviceRegistration = deviceRegistration;
            // The hide and unhide callbacks read Context only when invoked, so before
            // CreateInnerContext runs they do nothing.
            _wrappingView = new WrappingDeviceView(
                () => Context?.HideAcquisitionView(), 
                () => Context?.UnhideAcquisitionView());
        }

        public IAcquisitionContext Context => _context;
        public FrameworkElement View => _wrappingView;

        public void CreateInnerContext(IOrderSummary orderSummary)
        {
            var innerContext = _deviceRegistration.AcquisitionContextFactory(orderSummary);
            UIElement acquisitionView = innerContext.CreateAcquisitionView();
            _wrappingView.SetContent(acquisitionView);
            _context = innerContext;
        }

        public void Dispose()
        {
            Context?.Dispose();
        }
    }
}
