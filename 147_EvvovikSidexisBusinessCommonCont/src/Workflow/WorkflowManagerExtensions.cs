/*
 * Runs a workflow step chosen at runtime by closing the manager's generic PerformWorkflowStep over
 * the step's type through reflection.
 */
using System;
using System.Reflection;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public static class WorkflowManagerExtensions
    {
        public static void PerformWorkflowStep(this IWorkflowManager workflowManager, IWorkflowStep desiredWorkflowStep)
        {
            MethodInfo method = workflowManager.GetType().GetMethod(nameof(workflowManager.PerformWorkflowStep));
            MethodInfo methodInfo = method?.MakeGenericMethod(desiredWorkflowStep.GetType());
            // Only the step's type is used, not the instance, and a missing method does nothing.
            methodInfo?.Invoke(workflowManager, Array.Empty<object>());
        }
    }
}
