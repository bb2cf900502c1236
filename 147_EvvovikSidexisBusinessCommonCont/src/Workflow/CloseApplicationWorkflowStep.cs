using System;
using VelnoLin.Presentation.Shell.Contracts.Events;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Step that asks the shell to close the application. It never reports itself as terminable,
    /// and whether it may run depends only on the app-closable check, not on the payload.
    /// </summary>
    public class CloseApplicationWorkflowStep : IWorkflowStep<CloseApplicationPayload>
    {
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IAppClosable _appClosable;

        public CloseApplicationWorkflowStep(IOwsEventAggregator eventAggregator, IAppClosable appClosable)
        {
            _eventAggregator = eventAggregator;
            _appClosable = appClosable;
        }

        /// <inheritdoc />
        public event Action<object, EventArgs> CanPerformChanged;

        /// <summary>Raises the <see cref="CanPerformChanged" /> event.</summary>
        protected void RaiseCanPerformChanged()
        {
            // Copy the delegate first so a handler detaching on another thread between the check
            // and the call cannot cause a null invocation.
            var handler = CanPerformChanged;
            handler?.Invoke(this, new EventArgs());
        }

        /// <inheritdoc />
        public bool CanTerminate()
        {
            // Always false, so the workflow cannot terminate this step once it is running.
            return false;
        }

        /// <summary>
        /// Determines whether the <see cref="IWorkflowStep" /> can be performed with a default payload.
        /// </summary>
        /// <returns>
        /// If <c>true</c>, the <see cref="IWorkflowStep" /> can be performed.<br />Otherwise, <c>false</c> is returned.<br />
        /// </returns>
        public bool CanPerform()
        { 
            // The parameterless overloads use a payload with IsS4ServerDown false, which makes
            // them the ordinary close path.
            return CanPerform(new CloseApplicationPayload(false));
        }

        /// <summary>Performs the <see cref="IWorkflowStep" /> with a default payload.</summary>
        public void Perform()
        {
            Perform(new CloseApplicationPayload(false));
        }

        /// <inheritdoc />
        public void OnTerminated()
        {
        }

        /// <summary>
        /// Determines whether the <see cref="IWorkflowStep" /> can be performed with the given <paramref name="input" />.
        /// </summary>
        /// <param name="input">The payload to perform the step with..</param>
        /// <returns>
        /// If <c>true</c>, the <see cref="IWorkflowStep" /> can be performed.<br />Otherwise, <c>false</c> is returned.<br />
        /// </returns>
        public bool CanPerform(CloseApplicationPayload input)
        {
            // The payload is ignored here. Only the shared closable state decides the result.
            return _appClosable.IsAppClosable();
        }

        /// <summary>Performs the <see cref="IWorkflowStep" /> with the given <paramref name="input" />.</summary>
        /// <param name="input">The payload to perform the step with.</param>
        public void Perform(CloseApplicationPayload input)
        {
            // Closing is only requested through an event. The flag is passed on so subscribers can
            // tell a server-down close from a normal one.
            _eventAggregator.GetEvent<ShellEvents.AppCloseRequest>().Publish(new AppCloseEventPayload(input.IsS4ServerDown));
        }
    }
}
