namespace Evvovik.PatientManagement.ViewModel
{
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Holds the result text shown after media were moved; views bind to Message and refresh
	/// through PropertyChanged.
	/// </summary>
	public class MoveMediaResultStepViewModel : INotifyPropertyChanged
	{
		#region Private Members

		private string _message;

		#endregion

		#region INotifyPropertyChanged Implementation

		/// <summary>
		/// Event, der immer dann ausgelöst wird, wenn sich eine lokale Eigenschaft ändert.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message
		{
			get
			{
				return _message;
			}
			set
			{
				// Ordinal string comparison, so setting the same text again raises no
				// notification.
				if (_message != value)
				{
					_message = value;
					RaisePropertyChanged();
				}
			}
		}

		#endregion

		#region Initialize

		/// <summary>
		/// Initializes the specified message.
		/// </summary>
		/// <param name="message">The message.</param>
		public void Initialize(string message)
		{
			Message = message;
		}

		#endregion

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Notifies the property changed.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			// Copying the delegate first means a handler removed on another thread between the
			// check and the call cannot cause a null invocation.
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
