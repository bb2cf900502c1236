using System;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Common.Registration;
using VelnoLin.Common.Registration.BootstrapperConfigurations;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.Workflow
{
    /// <summary>
    /// Keeps the active main workflow phase. The application starts in the home phase; from then on only the
    /// setter registered last may change the phase. A call of any other object is refused (logged, the phase
    /// stays), so a stale setter cannot overwrite the phase the registered one set.
    /// </summary>
    public class WorkflowPhaseIndicator : IWorkflowPhaseIndicator
    {
        private readonly object _syncRoot = new object();
        private readonly ILogger _logger;
        private IWorkflowPhaseSetter _workflowPhaseSetter;
        private MainWorkflowPhases _activeWorkflowPhase = MainWorkflowPhases.HOME_PHASE;

        public WorkflowPhaseIndicator(ILoggerService loggerService)
        {
            if (loggerService == null)
            {
                throw new ArgumentNullException(nameof(loggerService));
            }

            _logger = loggerService.GetLogger(typeof(WorkflowPhaseIndicator));
        }

        public void RegisterAsWorkflowSetter(IWorkflowPhaseSetter workflowPhaseSetter)
        {
            if (workflowPhaseSetter == null)
            {
                throw new ArgumentNullException(nameof(workflowPhaseSetter));
            }

            lock (_syncRoot)
            {
                if (_workflowPhaseSetter != null && !ReferenceEquals(_workflowPhaseSetter, workflowPhaseSetter))
                {
                    _logger.Warn($"The workflow phase setter {_workflowPhaseSetter.GetType()} is replaced by {workflowPhaseSetter.GetType()}.");
                }

                _workflowPhaseSetter = workflowPhaseSetter;
            }
        }

        public void SetActiveWorkflowPhase(IWorkflowPhaseSetter workflowPhaseSetter, MainWorkflowPhases phase)
        {
            lock (_syncRoot)
            {
                if (workflowPhaseSetter == null || !ReferenceEquals(_workflowPhaseSetter, workflowPhaseSetter))
                {
                    _logger.Warn($"The workflow phase {phase} was not set: {workflowPhaseSetter?.GetType().ToString() ?? "no setter"} is not the registered workflow phase setter.");
                    return;
                }

                _activeWorkflowPhase = phase;
            }
        }

        public MainWorkflowPhases GetActiveWorkflowPhase()
        {
            lock (_syncRoot)
            {
                return _activeWorkflowPhase;
            }
        }
    }

    /// <summary>
    /// Registers the application's one workflow phase indicator on the stations with a user interface.
    /// </summary>
    [BootstrapperMapping(ApplicationLayer.Business, RestRole.Client, RestRole.Host)]
    public class WorkflowPhaseIndicatorBootstrapperConfiguration : OwsBootstrapperConfigurationBase
    {
        public override void ConfigureContainer(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IWorkflowPhaseIndicator, WorkflowPhaseIndicator>();
        }
    }
}
