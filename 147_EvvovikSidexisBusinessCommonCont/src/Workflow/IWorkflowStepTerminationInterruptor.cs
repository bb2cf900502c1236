#nullable enable

using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow;

/// <summary>
/// Interface for a component that can interrupt the termination of a specific workflow step.
/// </summary>
/// <typeparam name="T">The type of the workflow step on which the termination can be interrupted.</typeparam>
public interface IWorkflowStepTerminationInterruptor<T> where T : IWorkflowStep
{
    /// <summary>
    /// Registers a function that determines whether the termination of the workflow step can be interrupted.
    /// </summary>
    /// <param name="canTerminate">
    /// A function that returns a boolean indicating whether the workflow step can be terminated.
    /// The function has no input parameters and returns a boolean value.
    /// </param>
    void RegisterInterruptor(Func<bool> canTerminate);

    /// <summary>
    /// Determines whether the termination of the workflow step can be interrupted.
    /// </summary>
    /// <returns>true if the termination of the workflow step can be interrupted; otherwise, false.</returns>
    bool CanTerminate();
}
