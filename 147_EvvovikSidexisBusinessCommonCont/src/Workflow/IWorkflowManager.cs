/*
 * Central workflow contract. Steps are added with AddWorkflowStep, looked up by type, then checked
 * and performed by step type, with or without a typed payload. Events report enablement, changes
 * to the active step, changes in step availability and added steps. EnableWorkflow and
 * DisableWorkflow go together with IsWorkflowEnabled.
 */
using System;


namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IWorkflowManager
    {
        event Action<bool> EnableWorkflowChanged;

        event Action<ActiveWorkflowChangedEventArgs> ActiveWorkflowChanged;

        event Action<object, CanPerformWorkflowChangedEventArgs> CanPerformWorkflowStepChanged;

        event Action<object, WorkflowStepAddedEventArgs> WorkflowStepAdded;

        TWorkflowStep TryRetrieveWorkflowStep<TWorkflowStep>() where TWorkflowStep : IWorkflowStep;

        IWorkflowStep ActiveWorkflowStep { get; }

        IWorkflowStep PreviousWorkflowStep { get; }

        bool IsWorkflowEnabled { get; }

        /// <summary>
        /// The constraint ties TPayload to the step's IWorkflowStep&lt;TPayload&gt;, so passing a
        /// payload of the wrong type fails at compile time.
        /// </summary>
        bool CanPerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>;

        bool CanPerformWorkflowStep<TStep>() where TStep : IWorkflowStep;

        void PerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload>;

        void PerformWorkflowStep<TStep>() where TStep : IWorkflowStep;

        void EnableWorkflow();

        void DisableWorkflow();

        void SubscribeForWorkflowStepEvents();

        void AddWorkflowStep(IWorkflowStep step);
    }
}
