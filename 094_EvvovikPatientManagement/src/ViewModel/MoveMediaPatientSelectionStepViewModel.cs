/*
 * Wraps a patient list view model for a patient-selection step, passing selection and confirmation
 * events and the selected patient straight through to it, and disposing it along with itself.
 * Initialize installs a navigation-behaviour callback on the list before the list initializes with
 * the import view class. It then clears DeletedFlag once that initialization finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Presentation.PatientManagement.PatientList.Configuration;

// ReSharper disable once CheckNamespace
namespace Evvovik.PatientManagement.ViewModel
{
	public sealed class MoveMediaPatientSelectionStepViewModel : IDisposable
	{
		private readonly IPatientListViewModel _patientListViewModel;

		public IPatientListViewModel PatientListViewModel => _patientListViewModel;

		public MoveMediaPatientSelectionStepViewModel(IPatientListViewModel patientListViewModel)
		{
			_patientListViewModel = patientListViewModel;
		}

		/// <summary>
		/// Callers cannot await this method. The callback is set before the first await, but
		/// DeletedFlag is cleared only after InitializeAsync completes, possibly on another thread
		/// because of ConfigureAwait(false).
		/// </summary>
		public async void Initialize()
		{
			PatientListViewModel.RequestNavigationBehaviourAsync = RequestPatientListNavigationBehaviourAsync;
			await PatientListViewModel.InitializeAsync(PatientListConfiguration.IMPORT_VIEW_CLASS).ConfigureAwait(false);
			PatientListViewModel.DeletedFlag = null;
		}

		/// <summary>
		/// Handlers are attached directly to the wrapped list's event, so removal must go through
		/// the same instance.
		/// </summary>
		public event EventHandler<SelectedPatientChangedEventArgs> SelectedPatientChanged
		{
			add => PatientListViewModel.SelectionChanged += value;
			remove => PatientListViewModel.SelectionChanged -= value;
		}

		public event EventHandler<PatientConfirmedEventArgs> PatientConfirmed {
			add => PatientListViewModel.PatientConfirmed += value;
			remove => PatientListViewModel.PatientConfirmed -= value;
		}

		public IPatientModel SelectedPatient
		{
			get => PatientListViewModel.SelectedPatient;
			set => PatientListViewModel.SelectedPatient = value;
		}

		/// <summary>
		/// Disposing this step also disposes the injected list, so the step owns it.
		/// </summary>
		public void Dispose()
		{
			PatientListViewModel.Dispose();
		}

		/// <summary>
		/// A Forward request grabs focus and leaves scrolling untouched. Backward, PatientConfirmed
		/// and Full keep focus and deselect the selection. Any other reason resets focus to the
		/// enum default and returns an already completed task.
		/// </summary>
		private Task RequestPatientListNavigationBehaviourAsync(NavigationBehaviourDescription navigationBehaviourDescription, CancellationToken cancellationToken)
		{
			switch (navigationBehaviourDescription.Reason)
			{
				case NavigationBehaviourRequestReason.Forward:
					navigationBehaviourDescription.FocusBehaviour = FocusBehaviour.GrabFocus;
					break;

				case NavigationBehaviourRequestReason.Backward:
				case NavigationBehaviourRequestReason.PatientConfirmed:
				case NavigationBehaviourRequestReason.Full:
					navigationBehaviourDescription.FocusBehaviour = FocusBehaviour.KeepCurrentFocus;
					navigationBehaviourDescription.ScrollBehaviour = ScrollBehaviour.DeselectSelected;
					break;

				default:
					navigationBehaviourDescription.FocusBehaviour = default(FocusBehaviour);
					break;
			}

			return Task.CompletedTask;
		}
	}
}
