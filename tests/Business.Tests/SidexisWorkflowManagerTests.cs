using System;
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Workflow;
using VelnoLin.Tools.Exceptions;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The workflow manager of the Sidexis business part (146): which step is active, when a step
    /// may take over, and what happens to an unknown step.
    /// </summary>
    public class SidexisWorkflowManagerTests
    {
        private readonly ExaminationStep _examination = new ExaminationStep();
        private readonly ExportStep _export = new ExportStep();
        private readonly WorkflowManager _manager;

        public SidexisWorkflowManagerTests()
        {
            // Field initializers run before this body, so the factory hands the manager the same
            // step instances the tests inspect.
            _manager = new WorkflowManager(() => new IWorkflowStep[] { _examination, _export }, new DirectDispatcherContext(), new PatientManagementTests.NullLoggerService());
        }

        [Fact]
        public void PerformingAStep_MakesItActive_AndTerminatesTheStepBefore()
        {
            var changes = new List<ActiveWorkflowChangedEventArgs>();
            _manager.ActiveWorkflowChanged += changes.Add;

            _manager.PerformWorkflowStep<ExaminationStep>();
            // Performing the export step must terminate the examination step exactly once.
            _manager.PerformWorkflowStep<ExportStep, string>("report");

            Assert.Same(_export, _manager.ActiveWorkflowStep);
            Assert.Same(_examination, _manager.PreviousWorkflowStep);
            Assert.Equal(1, _examination.PerformCount);
            Assert.Equal(1, _examination.TerminatedCount);
            Assert.Equal("report", _export.LastPayload);
            Assert.Equal(2, changes.Count);
            // The second change reports the examination step as the one left.
            Assert.Same(_examination, changes[1].PreviousActiveWorkflowStep);
            Assert.Same(_export, changes[1].ActiveWorkflowStep);
        }

        [Fact]
        public void NoStepCanPerform_WhileTheActiveStepRefusesToTerminateOrTheWorkflowIsDisabled()
        {
            // A step is made active first, so that its CanTerminate has a say.
            _manager.PerformWorkflowStep<ExaminationStep>();
            Assert.True(_manager.CanPerformWorkflowStep<ExportStep>());

            _examination.CanTerminateResult = false;
            Assert.False(_manager.CanPerformWorkflowStep<ExportStep>());

            _examination.CanTerminateResult = true;
            // A disabled workflow blocks even when the active step may terminate.
            _manager.DisableWorkflow();
            Assert.False(_manager.CanPerformWorkflowStep<ExportStep, string>("report"));

            _manager.EnableWorkflow();
            Assert.True(_manager.CanPerformWorkflowStep<ExportStep, string>("report"));
        }

        [Fact]
        public void NoStepIsPerformed_WhileTheActiveStepRefusesToTerminateOrTheWorkflowIsDisabled()
        {
            _manager.PerformWorkflowStep<ExaminationStep>();

            _examination.CanTerminateResult = false;
            _manager.PerformWorkflowStep<ExportStep>();
            Assert.Same(_examination, _manager.ActiveWorkflowStep);

            _examination.CanTerminateResult = true;
            _manager.DisableWorkflow();
            _manager.PerformWorkflowStep<ExportStep, string>("report");
            Assert.Same(_examination, _manager.ActiveWorkflowStep);
            // The blocked step is not performed at all, which is more than just leaving it
            // inactive.
            Assert.Equal(0, _export.PerformCount);
        }

        [Fact]
        public void AStepThatCannotPerform_IsNotActivated()
        {
            _export.CanPerformResult = false;

            _manager.PerformWorkflowStep<ExportStep>();

            // When the only candidate refuses, no step becomes active.
            Assert.Null(_manager.ActiveWorkflowStep);
            Assert.Equal(0, _export.PerformCount);
        }

        [Fact]
        public void AnUnregisteredStep_IsRejected()
        {
            // Looking up an unknown step yields null, but performing it throws.
            Assert.Null(_manager.TryRetrieveWorkflowStep<UnregisteredStep>());
            Assert.Throws<OwsInvalidOperationException>(() => _manager.PerformWorkflowStep<UnregisteredStep>());
        }

        /// <summary>
        /// Both Perform overloads count into PerformCount, and both CanPerform overloads answer
        /// from the same flag.
        /// </summary>
        private class FakeStep : IWorkflowStep<string>
        {
            public event Action<object, EventArgs> CanPerformChanged;

            public bool CanPerformResult { get; set; } = true;

            public bool CanTerminateResult { get; set; } = true;

            public int PerformCount { get; private set; }

            public int TerminatedCount { get; private set; }

            public string LastPayload { get; private set; }

            public bool CanTerminate() => CanTerminateResult;

            public bool CanPerform() => CanPerformResult;

            public bool CanPerform(string input) => CanPerformResult;

            public void Perform() => PerformCount++;

            public void Perform(string input)
            {
                LastPayload = input;
                PerformCount++;
            }

            public void OnTerminated() => TerminatedCount++;

            public void RaiseCanPerformChanged() => CanPerformChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// These are separate subclasses because the manager finds steps by their type.
        /// </summary>
        private sealed class ExaminationStep : FakeStep
        {
        }

        private sealed class ExportStep : FakeStep
        {
        }

        /// <summary>
        /// This step is never handed to the manager.
        /// </summary>
        private sealed class UnregisteredStep : FakeStep
        {
        }
    }
}
