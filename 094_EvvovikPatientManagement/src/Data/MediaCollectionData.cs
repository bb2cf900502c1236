namespace Evvovik.PatientManagement.Data
{
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;

	using Evvovik.PatientManagement.Contracts;
	using Evvovik.PatientManagement.ViewModel;

	using VelnoLin.Business.PatientManagement.Contracts;

	/// <summary>
	/// Klasse zur Verwaltung der bereits verschobenen Löschlisten
	/// </summary>
	public sealed class MediaCollectionData : INotifyPropertyChanged, IDisposable
	{
		#region Private Members

		IPatientModel _patient;
		MediaCollectionItemViewModel _selectedItem;

		#endregion

		#region Properties

		#region TimespanThresholds

		/// <summary>
		/// Gets or sets the timespan thresholds.
		/// </summary>
		/// <value>The timespan thresholds.</value>
		public ObservableCollection<LastMediaConfigurationThreshold> TimespanThresholds { get; set; }
		#endregion

		/// <summary>
		/// Gets or sets the patient.
		/// </summary>
		/// <value>The patient.</value>
		public IPatientModel Patient
		{
			get
			{
				return _patient;
			}
			set
			{
				// Uses the patient's own Equals, so an equal but distinct patient object is not
				// stored and raises no notification.
				if (Equals(value, _patient))
				{
					return;
				}

				_patient = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the items.
		/// </summary>
		/// <value>The items.</value>
		public ObservableCollection<MediaCollectionItemViewModel> Items { get; set; }
		/// <summary>
		/// Gets or sets the selected item.
		/// </summary>
		/// <value>The selected item.</value>
		public MediaCollectionItemViewModel SelectedItem
		{
			get
			{
				return _selectedItem;
			}
			set
			{
				// Reference comparison, unlike Patient, so an equal but distinct item still
				// replaces the selection and notifies.
				if (ReferenceEquals(_selectedItem, value))
				{
					return;
				}

				_selectedItem = value;
				RaisePropertyChanged();
			}
		}
		#endregion

		#region Implementation of INotifyPropertyChanged

		/// <summary>
		/// Event, der immer dann ausgelöst wird, wenn sich eine lokale Eigenschaft ändert.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Dispose

		/// <summary>
		/// The Dispose method. Performs the shut-down process. This can occur at shut-down or when an certain instance cease to exist during the normal operation of the application
		/// </summary>
		public void Dispose()
		{
			DisposeInternal();
			// The class has no finalizer, so this call has no effect today.
			GC.SuppressFinalize(this);
		}


		private void DisposeInternal()
		{
			// Items must be set before disposing; a null collection throws at the lock.
			var items = Items;
			// Locks on the collection object itself, so only code locking the same instance is
			// held off while items are disposed.
			lock (items)
			{
				foreach (var item in Items)
				{
					// Items are disposed but stay in the collection, so they must not be used
					// after this.
					item.Dispose();
				}
			}
		}

		#endregion

		#region RaisePropertyChanged

		/// <summary>
		/// Notifies the property changed.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var handler = PropertyChanged;

			if (handler == null)
			{
				return;
			}

			handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
