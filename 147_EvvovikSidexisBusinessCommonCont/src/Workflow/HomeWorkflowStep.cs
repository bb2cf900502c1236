#region

using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;

#endregion

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents the display of the home screen.
    /// </summary>
    public class HomeWorkflowStep : IWorkflowStep<HomePayload>
    {
        #region Fields
        private readonly Func<IHomeWorkflowStepContext> _context;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeWorkflowStep"/> class.
        /// </summary>
        /// <param name="context">The context of the command.</param>
        public HomeWorkflowStep(Func<IHomeWorkflowStepContext> context)
        {
            _context = context;
            // The context is created at construction and subscribed to once; later factory calls
            // are assumed to return the same instance, or the event would not reach this step.
            _context().CanShowHomeScreenChanged += HomeWorkflowStep_CanShowHomeScreenChanged;
        }

        private void HomeWorkflowStep_CanShowHomeScreenChanged(object sender, EventArgs e)
        {
            RaiseCanPerformChanged();
        }
        #endregion

        #region Properties
        #endregion

        #region Events
        /// <summary>
        /// Event. This will be raised when the command state could be changed.
        /// </summary>
        public event Action<object, EventArgs> CanPerformChanged;
        #endregion

        #region Protecteds
        /// <summary>
        /// Raises the can perform changed event.
        /// </summary>
        public void RaiseCanPerformChanged()
        {
            CanPerformChanged?.Invoke(this, new EventArgs());
        }
        #endregion

        #region Publics
        /// <summary>
        /// Checks if it is allowed to terminate this workflow step.
        /// </summary>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public bool CanTerminate()
        {
            return true;
        }

        /// <summary>
        /// Checks if it is allowed to perform the workflow step with the current input.
        /// </summary>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public bool CanPerform()
        {
            return _context().CanShowHomeScreen;
        }

        /// <summary>
        /// Performs the workflow step with a specific input.
        /// </summary>
        /// <param name="input">The home screen payload.</param>
        public void Perform(HomePayload input)
        {
            // The payload must not be null; its OrderGuid, which may be null, selects what the
            // home screen shows.
            _context().ShowHomeScreen(input.OrderGuid);
        }

        /// <summary>
        /// Is called when this workflow step is terminated.
        /// </summary>
        public void OnTerminated()
        {
            
        }

        public void Perform()
        {
            // A null order shows the home screen without selecting any order.
            _context().ShowHomeScreen(null);
        }

        public bool CanPerform(HomePayload input)
        {
            return CanPerform();
        }
        #endregion
    }
}
