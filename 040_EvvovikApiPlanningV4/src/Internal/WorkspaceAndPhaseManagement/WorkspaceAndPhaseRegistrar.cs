using System;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using Evvovik.Api.Planning.V4.Configuration;
using Evvovik.Api.Planning.V4.Internal.Framework;
using Evvovik.Api.Planning.V4.Runtime.QueryService;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Registers the plan-and-treat step and its workspace with the host; Configure may run only
    /// once per instance.
    /// </summary>
    internal class WorkspaceAndPhaseRegistrar : IWorkspaceAndPhaseRegistrar
    {
        private readonly IOwsContainer _container;
        private readonly IMediaWorkspaceManager _mediaWorkspaceManager;
        private readonly Func<PlanAndTreatWorkflowStep> _planAndTreatWorkflowStepFactory;
        private readonly IQueryService _queryService;
        private readonly IOpenMediaRegistrar _openMediaRegistrar;
        private readonly Func<PrototypeWorkspaceModel> _workspacePrototypeFactory;
        private readonly IOrderHintBasedMediaWorkspaceSorterRegistrar _orderHintRegistrar;
        private bool _isConfigured;

        public WorkspaceAndPhaseRegistrar(IOwsContainer container,
            IMediaWorkspaceManager mediaWorkspaceManager,
            IOrderHintBasedMediaWorkspaceSorterRegistrar orderHintRegistrar,
            IQueryService queryService,
            IOpenMediaRegistrar openMediaRegistrar,
            Func<PrototypeWorkspaceModel> workspacePrototypeFactory,
            Func<PlanAndTreatWorkflowStep> planAndTreatWorkflowStepFactory)
        {
            _container = container;
            _mediaWorkspaceManager = mediaWorkspaceManager;
            _orderHintRegistrar = orderHintRegistrar;
            _queryService = queryService;
            _openMediaRegistrar = openMediaRegistrar;
            _workspacePrototypeFactory = workspacePrototypeFactory;
            _planAndTreatWorkflowStepFactory = planAndTreatWorkflowStepFactory;
        }

        public void Configure(
            PhaseConfiguration phaseConfiguration,
            WorkspaceConfiguration workspaceConfiguration)
        {
            Assertion.NotNull(phaseConfiguration, () => phaseConfiguration);
            Assertion.NotNull(workspaceConfiguration, () => workspaceConfiguration);
            // The second call fails here, before anything is registered, so a repeated Configure
            // cannot leave duplicate entries.
            _isConfigured = _isConfigured.AssertCalledOnce($"Configure Workspace");

            // The configurations go into the container first, so later resolves, such as the step
            // built by the factory, can receive them.
            _container.RegisterSingletonInstance(phaseConfiguration);
            _container.RegisterSingletonInstance(workspaceConfiguration);

            RegisterWorkspaceInOpenMedia(phaseConfiguration, workspaceConfiguration);
            RegisterWorkspacePrototype();
            RegisterPhase();
        }

        private void RegisterWorkspaceInOpenMedia(PhaseConfiguration phaseConfiguration,
            WorkspaceConfiguration workspaceConfiguration)
        {
            // The workspace title fills the display name and both trailing text slots; the phase
            // entry uses the plan-and-treat category key.
            _openMediaRegistrar.RegisterWorkspaceInOpenMediaControl(workspaceConfiguration.LogicalTypeName,
                new WorkspaceCategoryInfo(phaseConfiguration.PhaseDisplayName,
                    phaseConfiguration.PhaseIconResourceKey, null,
                    OpenMediaCategories.PlanAndTreat.PhaseKey), workspaceConfiguration.Title,
                workspaceConfiguration.WorkspaceIconResourceKey,
                null, workspaceConfiguration.Title, workspaceConfiguration.Title, "- " + workspaceConfiguration.Title);

            // The sort order is computed per media when the sorter runs, using the query service,
            // not once at registration.
            _orderHintRegistrar.RegisterWorkspaceType(workspaceConfiguration.LogicalTypeName,
                media => workspaceConfiguration.GetOpenInOrder(_queryService, media.ToMediaInfo()));
        }

        private void RegisterWorkspacePrototype()
        {
            var prototype = _workspacePrototypeFactory();
            _mediaWorkspaceManager.RegisterPrototype(prototype);
        }

        private void RegisterPhase()
        {
            // The step is built before the duplicate check, so its factory runs even when
            // registration then throws.
            var wrappingPhase = _planAndTreatWorkflowStepFactory();
            // Only one plan-and-treat step may exist; an existing registration is reported by its
            // concrete type instead of being silently replaced.
            if (_container.IsTypeRegistered<IPlanAndTreatWorkflowStep>())
            {
                var stepToReplace = _container.Resolve<IPlanAndTreatWorkflowStep>();
                throw new OwsNotAllowedException(
                    $"Plan and Treat - type <{stepToReplace.GetType()}> for the phase is already registered.");
            }
            // One singleton instance serves both roles, so resolving IWorkflowStep or
            // IPlanAndTreatWorkflowStep yields the same object the workflow manager receives.
            _container.Fluent(configuration => configuration.RegisterSingletonInstance(wrappingPhase)
                .AddToRoles<IWorkflowStep>().SetRole<IPlanAndTreatWorkflowStep>());
            
            _container.Resolve<IWorkflowManager>().AddWorkflowStep(wrappingPhase);
        }
    }
}
