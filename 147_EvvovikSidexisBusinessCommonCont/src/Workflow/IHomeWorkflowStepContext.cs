/*
 * Context contract to show the home screen, with an optional order Guid to preselect, plus its
 * availability flag and change event.
 */
using System;


namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    public interface IHomeWorkflowStepContext
    {
        void ShowHomeScreen(Guid? orderToSelect = null);

        bool CanShowHomeScreen { get; }

        event EventHandler CanShowHomeScreenChanged;
    }
}
