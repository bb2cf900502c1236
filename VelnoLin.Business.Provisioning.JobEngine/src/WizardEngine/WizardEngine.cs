using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;
using VelnoLin.Business.Provisioning.WizardEngine.Execution;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    /// The part of a wizard that does not depend on its state data type: the pages in their order
    /// and the page the wizard stands on.
    /// </summary>
    public abstract class WizardEngine
    {
        /// <summary>
        /// The pages in the order the wizard walks them forward.
        /// </summary>
        public abstract IReadOnlyList<WizardStepDescriptor> Steps { get; }

        /// <summary>
        /// The page the wizard stands on; <see cref="WizardStepDescriptor.Initial"/> before the
        /// first page is entered.
        /// </summary>
        public WizardStepDescriptor CurrentStep { get; protected set; } = WizardStepDescriptor.Initial;

        public bool IsOnLastStep => Steps.Count > 0 && Steps[Steps.Count - 1].Equals(CurrentStep);

        protected static Response Failed(string format, params object[] args)
        {
            var response = new Response { Succeeded = false };
            response.AppendError(format, args);
            return response;
        }
    }

    /// <summary>
    /// Moves a wizard from page to page. Entering a page runs its enter logic with the page's state
    /// data; leaving runs its leave logic, which may keep the wizard on the page (failed response)
    /// or send it elsewhere (redirection); otherwise the wizard enters the target page. After the
    /// last page the job (the action steps built from the state data) runs.
    /// </summary>
    public class WizardEngine<TWizardStateData> : WizardEngine, IWizardStepController
    {
        private readonly List<WizardStepRegistration<TWizardStateData>> _registrations = new List<WizardStepRegistration<TWizardStateData>>();
        private readonly Func<WizardStepExecutionContext<TWizardStateData>, IEnumerable<AsyncActionStep>> _provideJob;
        private readonly Action<ProcessExitCode> _terminate;
        private readonly ILogger _logger;

        public WizardEngine(
            ILogger logger,
            TWizardStateData wizardStateData,
            ITransitionStepProvider transitionStepProvider,
            IWizardLocalizedInfoProvider wizardLocalizedInfoProvider,
            Func<WizardStepExecutionContext<TWizardStateData>, IEnumerable<AsyncActionStep>> provideJob,
            Action<ProcessExitCode> terminate)
        {
            _logger = logger;
            _provideJob = provideJob ?? throw new ArgumentNullException(nameof(provideJob));
            _terminate = terminate ?? throw new ArgumentNullException(nameof(terminate));
            ExecutionContext = new WizardStepExecutionContext<TWizardStateData>(
                logger,
                wizardStateData,
                transitionStepProvider,
                wizardLocalizedInfoProvider,
                this,
                () => FindRegistration(CurrentStep.Key)?.ViewModel);
        }

        public WizardStepExecutionContext<TWizardStateData> ExecutionContext { get; }

        public override IReadOnlyList<WizardStepDescriptor> Steps => _registrations.Select(r => r.Descriptor).ToList();

        /// <summary>
        /// Adds a page after the ones registered so far. Each key can be registered once.
        /// </summary>
        public WizardEngine<TWizardStateData> RegisterStep(
            WizardStepDescriptor descriptor,
            IWizardStepViewModel viewModel,
            Func<TWizardStateData, IStateData> acquireStateData,
            EnterWizardStepHandler<TWizardStateData> enter,
            LeaveWizardStepHandler<TWizardStateData> leave = null)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            if (descriptor.Equals(WizardStepDescriptor.Initial) || FindRegistration(descriptor.Key) != null)
            {
                throw new InvalidOperationException($"Wizard step '{descriptor.Key}' is already registered.");
            }

            _registrations.Add(new WizardStepRegistration<TWizardStateData>(descriptor, viewModel, acquireStateData, enter, leave));
            return this;
        }

        public async Task<Response> ExecuteManual()
        {
            if (_registrations.Count == 0)
            {
                return Failed("The wizard has no steps.");
            }

            CurrentStep = WizardStepDescriptor.Initial;
            return await EnterStepAsync(_registrations[0]);
        }

        /// <summary>
        /// Walks the wizard as a user pressing "next" on every page would, then runs the job. The
        /// first failure (entering or leaving a page, or a job step) ends the run with that
        /// failure.
        /// </summary>
        public async Task<Response> ExecuteUnattended()
        {
            var response = await ExecuteManual();
            if (!response.Succeeded)
            {
                return response;
            }

            // Redirections can send the wizard back; the bound keeps a cycle from running forever.
            var maxMoves = _registrations.Count * _registrations.Count + 1;
            for (var moves = 0; !IsOnLastStep; moves++)
            {
                if (moves >= maxMoves)
                {
                    return Failed("The wizard did not reach its last step after {0} moves.", moves);
                }

                response = await MoveNextAsync();
                if (!response.Succeeded)
                {
                    return response;
                }
            }

            return await FinishAsync();
        }

        /// <summary>
        /// Leaves the current page towards the next one.
        /// </summary>
        public Task<Response> MoveNextAsync()
        {
            var index = IndexOf(CurrentStep);
            if (index < 0)
            {
                return Task.FromResult(Failed("The wizard has not been started."));
            }

            if (index == _registrations.Count - 1)
            {
                return Task.FromResult(Failed("Wizard step '{0}' is the last step.", CurrentStep.Key));
            }

            return MoveToAsync(_registrations[index + 1]);
        }

        /// <summary>
        /// Leaves the current page towards the previous one.
        /// </summary>
        public Task<Response> MoveBackAsync()
        {
            var index = IndexOf(CurrentStep);
            if (index <= 0)
            {
                return Task.FromResult(Failed("Wizard step '{0}' has no previous step.", CurrentStep.Key));
            }

            return MoveToAsync(_registrations[index - 1]);
        }

        /// <summary>
        /// Leaves the last page (its leave logic stores the page's values) and runs the job.
        /// </summary>
        public async Task<Response> FinishAsync()
        {
            if (!IsOnLastStep)
            {
                return Failed("The job can only run from the last wizard step.");
            }

            var current = FindRegistration(CurrentStep.Key);
            if (current.Leave != null)
            {
                var redirection = await current.Leave(ExecutionContext, CurrentStep);
                if (redirection?.Response == null || !redirection.Response.Succeeded || redirection.IsWizardStepRedirected)
                {
                    return redirection?.Response ?? Failed("Leaving wizard step '{0}' gave no response.", CurrentStep.Key);
                }
            }

            _logger?.Info("Wizard job starting.");
            var response = await AsyncJobManager.ExecuteActionStepsAsync(
                _provideJob(ExecutionContext),
                jsd => _logger?.InfoFormat("Job step '{0}' starting.", jsd.Key),
                (jsd, rsp) => _logger?.InfoFormat("Job step '{0}' done, succeeded: {1}.", jsd.Key, rsp.Succeeded));
            _logger?.InfoFormat("Wizard job done, succeeded: {0}.", response.Succeeded);
            return response;
        }

        public Task<Response> ContinueExecutionWithStep(string wizardStepKey)
        {
            var target = FindRegistration(wizardStepKey);
            if (target == null)
            {
                return Task.FromResult(Failed("No wizard step is registered under '{0}'.", wizardStepKey));
            }

            return EnterStepAsync(target);
        }

        public void Terminate(ProcessExitCode exitCode)
        {
            _logger?.InfoFormat("Wizard terminating with exit code {0}.", exitCode);
            _terminate(exitCode);
        }

        private async Task<Response> MoveToAsync(WizardStepRegistration<TWizardStateData> target)
        {
            var current = FindRegistration(CurrentStep.Key);
            if (current.Leave != null)
            {
                var redirection = await current.Leave(ExecutionContext, target.Descriptor);
                if (redirection?.Response == null)
                {
                    return Failed("Leaving wizard step '{0}' gave no response.", current.Descriptor.Key);
                }

                // A failure keeps the wizard where it is; a redirection has already moved it.
                if (!redirection.Response.Succeeded || redirection.IsWizardStepRedirected)
                {
                    return redirection.Response;
                }
            }

            return await EnterStepAsync(target);
        }

        /// <summary>
        /// Makes the target the current page and runs its enter logic, with the page left as source.
        /// The wizard stays on the entered page even when entering fails, so the page can show the
        /// error.
        /// </summary>
        private async Task<Response> EnterStepAsync(WizardStepRegistration<TWizardStateData> target)
        {
            var source = CurrentStep;
            CurrentStep = target.Descriptor;
            _logger?.InfoFormat("Wizard step '{0}' entered from '{1}'.", target.Descriptor.Key, source.Key);

            var response = await target.Enter(ExecutionContext, () => target.AcquireStateData(ExecutionContext.WizardStateData), source);
            return response ?? Failed("Entering wizard step '{0}' gave no response.", target.Descriptor.Key);
        }

        private int IndexOf(WizardStepDescriptor descriptor)
        {
            return _registrations.FindIndex(r => r.Descriptor.Equals(descriptor));
        }

        private WizardStepRegistration<TWizardStateData> FindRegistration(string key)
        {
            return _registrations.FirstOrDefault(r => string.Equals(r.Descriptor.Key, key, StringComparison.Ordinal));
        }
    }
}
