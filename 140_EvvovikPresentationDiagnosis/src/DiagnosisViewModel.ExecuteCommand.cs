/*
 * Runs finding commands for the diagnosis view model and reports their failures to the user.
 * ExecuteCommand applies an action to an identifiable object and returns whether it succeeded.
 * Lock failures become an info message built from the lock state, other failures become a generic
 * warning, and both are logged with the calling method's name. Commit, release and add
 * notifications are routed to the matching commands, and patient registration changes switch the
 * event subscriptions.
 */
using System;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using OptionsControl = VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Presentation.Common;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Presentation.Diagnosis.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
	internal sealed partial class DiagnosisViewModel : ViewModelBase, IDiagnosisViewModel
	{
		#region Methods

		/// <summary>Execute the commit current item command.</summary>
		/// <remarks>
		/// When executing commit in the finding module, we only save the changes made to the finding but do not release the finding.
		/// </remarks>
		/// <see cref="ExecuteSaveFinding(VelnoLin.Business.FindingManagement.Contracts.IFindingModel)"/>
		private void ExecuteCommitCurrentItem()
		{
			if (SelectedFinding is { IsUserModified: true } findingViewModel)
			{
				findingViewModel.CommitTextualChanges();
				// The flag is cleared before saving so a successful save leaves the finding
				// unmodified; if the save fails it is set again so the unsaved edits stay marked.
				findingViewModel.IsUserModified = false;
				if (!ExecuteCommand(ExecuteSaveFinding, findingViewModel.Finding))
				{
					findingViewModel.IsUserModified = true;
				}
			}
		}

		/// <summary>
		/// The compiler fills in the caller's name, so the log names the command method rather than
		/// this helper.
		/// </summary>
		private void TraceExecutionException(string caption, string message, Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string commandMethodName = null)
		{
			_logger.Warn($"An exception occurred upon execution of the method {commandMethodName}.", exception);
			_dialogService.ShowUserMessage(caption, message, OptionsControl.OptionsIcon.Warning);
		}

		/// <summary>
		/// The exception's message is formatted into the generic warning text shown to the user.
		/// </summary>
		private void TraceExecutionException(Exception exception, [System.Runtime.CompilerServices.CallerMemberName] string commandMethodName = null) => TraceExecutionException(BasicResources.WarningMessageTitle, string.Format(BasicResources.WarningMessageOnError, exception.Message), exception, commandMethodName);

		private bool ExecuteCommand<T>(Action<T> action, T identifiableObject, [System.Runtime.CompilerServices.CallerMemberName] string callingMethodName = null)
			where T : IIdentifyable
		{
			try
			{
				action(identifiableObject);
				return true;
			}
			catch (LockException e)
			{
				// The lock case is caught ahead of the general one so the message can name the
				// blocking locks, shown under the info title instead of the warning title.
				TraceExecutionException(BasicResources.InfoMessageTitle, LockerDefinitions.CreateLockFailedMessage(e.LockerValidationState, identifiableObject, e.BlockingLockInfos), e, callingMethodName);
				return false;
			}
			catch (Exception e)
			{
				TraceExecutionException(e, callingMethodName);
				return false;
			}
		}

		private void OnPatientRegistrationChanged(PatientRegistrationChangedEventArgs args)
		{
			if (args.Previous != null)
			{
				// The old patient's subscriptions are dropped before the new patient's are set up.
				DeregisterFromNotificationsAndEventsAsync();
			}

			if (args.Current != null)
			{
				RegisterForNotificationsAndEventsAsync();
			}
		}
		#endregion

		#region Notifications

		/// <summary>
		/// The passed finding is ignored; the commit acts on SelectedFinding.
		/// </summary>
		private void HandleCommitRequested(IFindingModel identifiableObject) => ExecuteCommitCurrentItem();

		private void HandleReleaseRequested(IFindingModel identifiableObject) => ExecuteReleaseWriteLockItem();

		/// <summary>
		/// Creates the findingViewModel.
		/// </summary>
		/// <param name="finding">The finding.</param>
		/// <returns>The created findingViewModel instance.</returns>
		private FindingViewModel CreateFindingViewModel(IFindingModel finding) => new FindingViewModel(
			this,
			finding,
			_siteManager,
			_uiDispatcher);

		/// <summary>
		/// Notifies that a finding should be added.
		/// </summary>
		private void HandleAddRequested(IFindingModel identifiableObject) => ExecuteAddFinding();
		#endregion
	}
}
