extern alias App060;

using System;
using System.Runtime.Serialization;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.Model.Contracts.Workflow;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;
using Sidexis3GAppModule = App060::Evvovik.Business.Sidexis3GApp.Sidexis3GApp;

namespace Business.Tests
{
    /// <summary>
    /// The main workflow phase that the media workspace navigation panel (044) is shown in, as the application module
    /// (060) registers its phase model. The panel's controller itself creates commands, which need WPF.
    /// </summary>
    public class MediaWorkspaceNavigationTests
    {
        [Fact]
        public void MediaDisplayStep_LeavesThePatientPhaseForNoPhase_InWhichTheNavigationPanelIsShown()
        {
            // Receives the handler the phase model subscribes through the fake's add accessor, so
            // the test can raise step changes itself.
            Action<ActiveWorkflowChangedEventArgs> stepChanged = null;
            var container = new OwsContainer();
            container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
            container.RegisterSingletonInstance<IOwsCommandManager>(new OwsCommandManager());
            container.RegisterSingletonInstance<ILayoutManager>(ProxyFake<ILayoutManager>.Create());
            container.RegisterSingletonInstance<IHelpManager>(ProxyFake<IHelpManager>.Create());
            container.RegisterSingletonInstance<IWorkflowPhaseIndicator>(ProxyFake<IWorkflowPhaseIndicator>.Create());
            container.RegisterSingletonInstance<IWorkflowManager>(ProxyFake<IWorkflowManager>.Create(
                ("add_ActiveWorkflowChanged", args => stepChanged += (Action<ActiveWorkflowChangedEventArgs>)args[0])));
            // Registers the main workflow phase model that is resolved below.
            new Sidexis3GAppModule().OnPreInitialization(container);
            var phases = container.Resolve<IMainWorkflowPhaseModel>();

            // Media selection still counts as the patients phase.
            stepChanged(new ActiveWorkflowChangedEventArgs(null, Step<MediaSelectionWorkflowStep>()));
            Assert.Equal(MainWorkflowPhases.PATIENTS_PHASE, phases.ActiveMainWorkflowPhase);

            stepChanged(new ActiveWorkflowChangedEventArgs(null, Step<DisplayMediaWorkflowStep>()));
            Assert.Equal(MainWorkflowPhases.NoPhase, phases.ActiveMainWorkflowPhase);
        }

        /// <summary>
        /// No constructor runs, so the steps need none of their own dependencies.
        /// </summary>
        private static IWorkflowStep Step<TStep>() where TStep : IWorkflowStep => (IWorkflowStep)FormatterServices.GetUninitializedObject(typeof(TStep));
    }
}
