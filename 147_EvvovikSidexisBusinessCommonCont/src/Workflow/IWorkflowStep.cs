/*
 * Workflow step contract with perform and terminate checks, a perform call and a termination hook;
 * the generic variant adds payload overloads that are contravariant in TPayload.
 */
using System;


namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IWorkflowStep
    {
        event Action<object, EventArgs> CanPerformChanged;

        bool CanTerminate();

        bool CanPerform();

        void Perform();

        void OnTerminated();
    }

    public interface IWorkflowStep<in TPayload> : IWorkflowStep
    {
        bool CanPerform(TPayload input);

        void Perform(TPayload input);
    }
}
