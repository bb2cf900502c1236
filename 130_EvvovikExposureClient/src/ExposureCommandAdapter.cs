/*
 * Creates one exposure command for each of four media descriptor logical names and attaches to it
 * a keyboard shortcut taken from the resources. Running a command looks up the descriptor, creates
 * an immediate order for the currently registered patient, saves it and passes it to the order
 * processor. A command can execute only while a patient is registered.
 */
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Order;
using Evvovik.Exposure.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using System;

namespace Evvovik.Exposure.Client
{
    internal class ExposureCommandAdapter
    {
        private readonly IOwsCommandManager _commandManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IOrderManager _orderManager;
        private readonly IMediaBaseDescriptorManager _descriptorManager;
        private readonly IOrderProcessor _orderProcessor;

        public ExposureCommandAdapter(IOwsCommandManager commandManager, IPatientRegistrationManager patientRegistrationManager, IOrderManager orderManager, IMediaBaseDescriptorManager descriptorManager, IOrderProcessor orderProcessor)
        {
            _commandManager = commandManager;
            _patientRegistrationManager = patientRegistrationManager;
            _orderManager = orderManager;
            _descriptorManager = descriptorManager;
            _orderProcessor = orderProcessor;
        }

        public void RegisterShortcuts()
        {
            // Each logical name gets its own command and its own shortcut string.
            RegisterExposureCommand("XRay2D.Intraoral", Shortcuts.TakeIOExposure);
            RegisterExposureCommand("XRay2D.Extraoral.Ceph", Shortcuts.TakeCephExposure);
            RegisterExposureCommand("XRay2D.Extraoral.Panorama", Shortcuts.TakePanExposure);
            RegisterExposureCommand("XRay3D.Volume", Shortcuts.Take3DExposure);
        }

        private void RegisterExposureCommand(string descriptorLogicalName, string shortcut)
        {
            // For example, "XRay2D.Intraoral" yields the command name
            // "ExposureModel_XRay2D.IntraoralExposureCommand". CanExecute is re-evaluated against
            // the patient registration manager, so the command is disabled whenever
            // RegisteredPatient is null.
            var command = _commandManager.CreateCommand($"ExposureModel_{descriptorLogicalName}ExposureCommand", ContextCategory.Module, o => DoExposure(descriptorLogicalName), o => _patientRegistrationManager.RegisteredPatient != null);
            _commandManager.RegisterCommand(command, Guid.Empty);
            // Shortcuts are parsed from the resource string and assigned after the command has
            // been registered.
            command.Shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(shortcut);
        }

        private void DoExposure(string logicalName)
        {
            var mediaBaseDescriptorModel = _descriptorManager.GetByLogicalName(logicalName);
            var orderModel = _orderManager.CreateOrderModel(_patientRegistrationManager.RegisteredPatient, mediaBaseDescriptorModel, OrderExecutionMode.Immediate);
            // The order is saved before processing, so the processor receives an order that has
            // already been persisted.
            _orderManager.SaveOrder(orderModel);
            _orderProcessor.ProcessOrderSafe(orderModel, false, null);
        }
    }
}
