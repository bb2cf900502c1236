using System;
using Evvovik.Sidexis.Business.Common.Contracts.Exposure;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Provides a indication view (normally a barcode scanning view)
    /// </summary>
    public class IndicationWorkflowStep : IWorkflowStep<IndicationPayload>
    {
        /// <summary>
        /// Unlike the FMX steps, neither the factory nor its result is null-checked. A null from
        /// either fails with NullReferenceException on first use.
        /// </summary>
        private readonly Func<IIndicationWorkflowStepContext> _context;
        /// <inheritdoc />
        public event Action<object, EventArgs> CanPerformChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndicationWorkflowStep"/> class with the provided <paramref name="context"/>.
        /// </summary>
        /// <param name="context">Provides the required access to the context.</param>
        public IndicationWorkflowStep(Func<IIndicationWorkflowStepContext> context)
        {
            _context = context;
        }

        /// <summary>Raises the <see cref="CanPerformChanged" /> event.</summary>
        protected void RaiseCanPerformChanged()
        {
            var handler = CanPerformChanged;
            handler?.Invoke(this, new EventArgs());
        }

        /// <inheritdoc />
        public bool CanTerminate()
        {
            return true;
        }

        /// <summary>
        /// Determines whether the <see cref="IWorkflowStep" /> can be performed. This method is not supported by
        /// this workflow step. Please use <see cref="CanPerform(IndicationPayload)"/> instead.
        /// </summary>
        /// <returns>
        /// If <c>true</c>, the <see cref="IWorkflowStep" /> can be performed.<br />Otherwise, <c>false</c> is returned.<br />
        /// </returns>
        public bool CanPerform()
        {
            // Throws because the check needs the device and order carried by the payload.
            throw new NotImplementedException("This workflow step has to be called with its payload");
        }

        /// <summary>
        /// Performs the <see cref="IWorkflowStep" /> with the given <paramref name="payload" />.
        /// </summary>
        /// <param name="payload"></param>
        public void Perform(IndicationPayload payload)
        {
            // A null payload or context throws here. AutoAccept is passed on, but it plays no part
            // in CanPerform.
            _context.Invoke()
                .ShowAcquisitionView(payload.DeviceModel, payload.OrderModel, payload.AutoAccept);
        }


        /// <inheritdoc />
        public void OnTerminated()
        {
        }

        /// <summary>Performs the <see cref="IWorkflowStep" />. This method is not supported. Use <see cref="Perform(IndicationPayload)" /> instead</summary>
        /// <exception cref="System.NotImplementedException">This workflow step has to be called with its payload</exception>
        public void Perform()
        {
            // Throws because the step only works with a payload.
            throw new NotImplementedException("This workflow step has to be called with its payload");
        }
        
        /// <summary>
        /// Determines whether the <see cref="IWorkflowStep" /> can be performed.
        /// </summary>
        /// <param name="payload">The payload to display.</param>
        /// <returns>
        /// If <c>true</c>, the <see cref="IWorkflowStep" /> can be performed.<br />Otherwise, <c>false</c> is returned.<br />
        /// </returns>
        public bool CanPerform(IndicationPayload payload)
        {
            // Only device and order decide the result. AutoAccept does not affect it.
            return _context.Invoke()
                .CanShowAcquisitionView(payload.DeviceModel, payload.OrderModel);
        }
    }
}
