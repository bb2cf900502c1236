using System;
using System.Collections.Generic;
using Business.Tests;
using Evvovik.Exposure.Client;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Order;
using Xunit;

namespace Presentation.Tests
{
    /// <summary>
    /// The exposure's order processor registered as the exposure module registers it (the module's registrations also
    /// name WPF views, which don't load under Mono): a scheduled order registers its patient and goes to the indication
    /// on the one X-ray device that can take it.
    /// </summary>
    public class ExposureOrderProcessorTests
    {
        [Fact]
        public void ProcessOrder_RegistersThePatient_ThenOpensTheIndicationOnTheOnlySuitableDevice()
        {
            var performed = new List<object>();
            var patientGuid = Guid.NewGuid();
            // The order's media type is intraoral, and the sensor below lists that same
            // descriptor, which makes it the only device that can take the order.
            var intraoral = ProxyFake<IMediaBaseDescriptorModel>.Create(("get_LogicalName", args => "XRay2D.Intraoral"));
            var order = ProxyFake<IOrderModel>.Create(
                ("get_State", args => (object)OrderState.Scheduled),
                ("get_OrderMediaType", args => intraoral),
                ("get_Patient", args => new PatientSnapshot(1, patientGuid, "Anna", "Berg", null, default)));
            // The one known device; it supports only the intraoral descriptor.
            var sensor = new NetworkDeviceModel("io", "Sensor", "Room 1", true, new[] { intraoral }, null, null);
            IOwsContainer container = new OwsContainer();
            // The processor is resolved through the container so that its constructor dependencies
            // come from the fakes registered below.
            container.Register<IOrderProcessor, OrderProcessor>();
            // Every workflow step is allowed, and each step's arguments are recorded in performed,
            // in order.
            container.RegisterSingletonInstance(ProxyFake<IWorkflowManager>.Create(("CanPerformWorkflowStep", args => true), ("PerformWorkflowStep", args => { performed.AddRange(args); return null; })));
            container.RegisterSingletonInstance(ProxyFake<IOrderManager>.Create(("GetOrderModel", args => order)));
            // The device manager knows only this one sensor.
            container.RegisterSingletonInstance(ProxyFake<IDeviceManager>.Create(("get_ExistingDeviceModels", args => new IDeviceModel[] { sensor })));
            container.RegisterSingletonInstance(ProxyFake<IConfirmMessageController>.Create());
            container.RegisterSingletonInstance(ProxyFake<IMediaDescriptorNameResolver>.Create());
            container.RegisterSingletonInstance(ProxyFake<ILoggerService>.Create());
            container.RegisterSingletonInstance(ProxyFake<ILocker>.Create());
            container.RegisterSingletonInstance(ProxyFake<IOwsEventAggregator>.Create());
            container.RegisterSingletonInstance(ProxyFake<IPatientRegistrationManager>.Create());

            container.Resolve<IOrderProcessor>().ProcessOrderSafe(order, false);

            // Patient registration is the first step, with the order's patient guid.
            Assert.Equal(patientGuid, Assert.IsType<RegisterPatientPayload>(performed[0]).PatientGuid);
            // The indication comes second, on the sensor, for this order, and is accepted
            // automatically.
            var indication = Assert.IsType<IndicationPayload>(performed[1]);
            Assert.Same(sensor, indication.DeviceModel);
            Assert.Same(order, indication.OrderModel.OrderModel);
            Assert.True(indication.AutoAccept);
        }
    }
}
