using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Registration;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// More services the program's start resolves from the platform configurations: the workflow phase
    /// indicator and the order-hint workspace sorter.
    /// </summary>
    public class StartServicesTests2
    {
        /// <summary>
        /// The indicator is a singleton that holds one active phase. It accepts a phase only from
        /// the setter registered most recently, and it starts in the home phase.
        /// </summary>
        [Fact]
        public void WorkflowPhaseIndicator_StartsInTheHomePhase_AndTakesThePhaseOnlyFromTheSetterRegisteredLast()
        {
            using (var container = new OwsContainer())
            {
                container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
                new WorkflowPhaseIndicatorBootstrapperConfiguration().ConfigureContainer(container);
                var indicator = container.Resolve<IWorkflowPhaseIndicator>();
                // Both resolutions must return the same object, so every caller reads and sets the
                // same active phase.
                Assert.Same(indicator, container.Resolve<IWorkflowPhaseIndicator>());
                Assert.Equal(MainWorkflowPhases.HOME_PHASE, indicator.GetActiveWorkflowPhase());

                // Setter declares no members, so these two instances differ only as objects.
                var first = new Setter();
                var second = new Setter();

                // No setter registered yet: nobody may set the phase.
                indicator.SetActiveWorkflowPhase(first, MainWorkflowPhases.OUTPUT_PHASE);
                Assert.Equal(MainWorkflowPhases.HOME_PHASE, indicator.GetActiveWorkflowPhase());

                // Registration makes first the accepted setter. The call from second, which is not
                // registered, is ignored without an exception.
                indicator.RegisterAsWorkflowSetter(first);
                indicator.SetActiveWorkflowPhase(first, MainWorkflowPhases.PATIENTS_PHASE);
                indicator.SetActiveWorkflowPhase(second, MainWorkflowPhases.OUTPUT_PHASE);
                Assert.Equal(MainWorkflowPhases.PATIENTS_PHASE, indicator.GetActiveWorkflowPhase());

                // From the new registration on, the former setter is refused.
                indicator.RegisterAsWorkflowSetter(second);
                // A refused call does not throw either. The phase simply stays as it was.
                indicator.SetActiveWorkflowPhase(first, MainWorkflowPhases.EXAMINATION_PHASE);
                Assert.Equal(MainWorkflowPhases.PATIENTS_PHASE, indicator.GetActiveWorkflowPhase());
                indicator.SetActiveWorkflowPhase(second, MainWorkflowPhases.EXAMINATION_PHASE);
                Assert.Equal(MainWorkflowPhases.EXAMINATION_PHASE, indicator.GetActiveWorkflowPhase());

                // A null setter is rejected with an exception. Calls from unregistered setters are
                // silently ignored instead.
                Assert.Throws<ArgumentNullException>(() => indicator.RegisterAsWorkflowSetter(null));
            }
        }

        [Fact]
        public void OrderHintSorter_IsTheRegistrar_AndOrdersWorkspacesByTheHintForTheMedia_UnregisteredTypesLast()
        {
            using (var container = new OwsContainer())
            {
                // No logger service is registered here, so resolving the sorter must work without
                // one.
                new MediaSummaryServicesBootstrapperConfiguration().ConfigureContainer(container);
                var registrar = container.Resolve<IOrderHintBasedMediaWorkspaceSorterRegistrar>();
                // One object serves both interfaces, so hints registered through the registrar are
                // the ones Sort uses.
                Assert.Same(registrar, container.Resolve<IOrderHintBasedMediaWorkspaceSorter>());
                var sorter = Assert.IsType<OrderHintBasedMediaWorkspaceSorter>(registrar);

                // The hints the light desk and compare modules register.
                registrar.RegisterWorkspaceType(MediaWorkspaceLogicalNames.LightDesk, media => MediaWorkspaceDefaultOrderHints.LightDesk);
                // The compare hint depends on the media. Exactly two volumes give the
                // high-priority hint, and any other count gives the normal one.
                registrar.RegisterWorkspaceType(MediaWorkspaceLogicalNames.MediaCompare, media =>
                    media.OfType<IVolumeContainer>().Count() == 2 ? MediaWorkspaceDefaultOrderHints.MediaCompare_High_Priority : MediaWorkspaceDefaultOrderHints.MediaCompare);

                // The input order is the reverse of the first expected result, so a sort that kept
                // the input order would fail.
                var workspaces = new[] { new Workspace("Unregistered"), new Workspace(MediaWorkspaceLogicalNames.MediaCompare), new Workspace(MediaWorkspaceLogicalNames.LightDesk) };

                // With one volume the light desk comes first. The unregistered type is last in
                // every case.
                Assert.Equal(new[] { MediaWorkspaceLogicalNames.LightDesk, MediaWorkspaceLogicalNames.MediaCompare, "Unregistered" },
                             sorter.Sort(workspaces, new IMediaSummaryContainer[] { new Volume() }).Select(workspace => workspace.LogicalTypeName));
                // Two volumes switch the compare workspace to its high-priority hint, which puts
                // it ahead of the light desk.
                Assert.Equal(new[] { MediaWorkspaceLogicalNames.MediaCompare, MediaWorkspaceLogicalNames.LightDesk, "Unregistered" },
                             sorter.Sort(workspaces, new IMediaSummaryContainer[] { new Volume(), new Volume() }).Select(workspace => workspace.LogicalTypeName));

                // A later registration of a type takes the place of the earlier one.
                registrar.RegisterWorkspaceType(MediaWorkspaceLogicalNames.LightDesk, media => int.MaxValue);
                // With an int.MaxValue hint the light desk moves behind compare but still stays
                // ahead of the unregistered type. So an unregistered type ranks even below the
                // largest hint.
                Assert.Equal(new[] { MediaWorkspaceLogicalNames.MediaCompare, MediaWorkspaceLogicalNames.LightDesk, "Unregistered" },
                             sorter.Sort(workspaces, new IMediaSummaryContainer[] { new Volume() }).Select(workspace => workspace.LogicalTypeName));
            }
        }

        private sealed class Setter : IWorkflowPhaseSetter
        {
        }

        /// <summary>
        /// Only the type of this stub matters to the compare hint, so every member returns null or
        /// nothing.
        /// </summary>
        private sealed class Volume : IVolumeContainer
        {
            public IMediaSummary Info => null;
            public IMediaSummaryContainerContext ContainerContext => null;
            public IEnumerable<IMediaSummary> GetContainingSummaries() => Enumerable.Empty<IMediaSummary>();
        }

        /// <summary>
        /// This stub carries just the logical type name, which is the name hints are registered
        /// under.
        /// </summary>
        private sealed class Workspace : IMediaWorkspaceBase
        {
            public Workspace(string logicalTypeName)
            {
                LogicalTypeName = logicalTypeName;
            }

            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public string LogicalTypeName { get; }
            public string LogicalCategoryName => "Exam";
            public MixinContainer MixinContainer => null;
            public IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media) => Enumerable.Empty<MemCostToken>();
        }
    }
}
