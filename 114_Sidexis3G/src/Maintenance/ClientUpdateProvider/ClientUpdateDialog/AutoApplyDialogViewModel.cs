/*
 * A view model for a modal dialog that counts down once per second and, at zero, sets its
 * DialogResult to a preset outcome unless the user confirms first.
 * ShowModalAutoApplyAfterCountdown builds the model, binds it to an AutoApplyDialog, starts the
 * countdown, shows the dialog and disposes the model afterwards. Each tick lowers the counter and
 * appends the remaining seconds to the caption of the button that matches the preset outcome.
 * Disposal stops the timer and detaches the tick handler.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using VelnoLin.Tools;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Types;

namespace Sidexis3G.Maintenance.ClientUpdateProvider.ClientUpdateDialog
{
	internal class AutoApplyDialogViewModel : NotifyPropertyChangedBase, IDisposable
	{
		#region Fields

		private string _confirmButtonCaption;

		private readonly string _initialConfirmButtonCaption;

		private string _declineButtonCaption;

		private readonly string _initialDeclineButtonCaption;

		/// <summary>
		/// Outcome assigned at expiry. It also picks which caption carries the count: true marks
		/// the confirm button, false marks the decline button.
		/// </summary>
		private readonly bool _dialogResultAfterCountdown;

		private readonly DispatcherTimer _dispatcherTimer;

		/// <summary>
		/// Remaining seconds, decremented before display. From 3 the caption reads "(3)" at start,
		/// then "(2)", "(1)" and "(0)", and expiry follows on the third tick.
		/// </summary>
		private int _countDownValue;

		private readonly DisposableHandle _disposeableHandle;

		private bool? _dialogResult;

		#endregion
		
		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="AutoApplyDialogViewModel"/> class.
		/// </summary>
		/// <param name="title">The title.</param>
		/// <param name="message">The message.</param>
		/// <param name="okButtonCaption">The ok button caption.</param>
		/// <param name="cancelButtonCaption">The cancel button caption.</param>
		/// <param name="initialCountdownValue">The initial countdown value.</param>
		/// <param name="dialogResultAfterCountdown">The dialog result after countdown.</param>
		public AutoApplyDialogViewModel(string title, string message, string okButtonCaption, string cancelButtonCaption, int initialCountdownValue, bool dialogResultAfterCountdown)
		{
			Title = title;
			Message = message;
			// Null captions fall back to defaults, and these unchanging bases are what each tick
			// rebuilds the visible captions from.
			_initialConfirmButtonCaption = okButtonCaption ?? "Confirm";
			_initialDeclineButtonCaption = cancelButtonCaption ?? "Decline";

			_countDownValue = initialCountdownValue;

			_confirmButtonCaption = _initialConfirmButtonCaption;
			_declineButtonCaption = _initialDeclineButtonCaption;

			_dialogResultAfterCountdown = dialogResultAfterCountdown;

			// The command can always execute, so confirming stays possible during the whole
			// countdown.
			ConfirmCommand = new OwsCommand(ConfirmImpl, o => true);

			// A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so
			// the caption changes made by ticks run on that thread.
			_dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
			_dispatcherTimer.Tick += HandleCountDownTick;

			// Cleanup is deferred until Dispose, which runs it through this handle.
			_disposeableHandle = new DisposableHandle(() =>
			{
				_dispatcherTimer.Stop();
				_dispatcherTimer.Tick -= HandleCountDownTick;
			});
		}

		#endregion

		#region Public members

		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title { get; }

		/// <summary>
		/// Gets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message { get; }

		/// <summary>
		/// Gets or sets the dialog result.
		/// </summary>
		/// <value>The dialog result.</value>
		public bool? DialogResult
		{
			get => _dialogResult;
			set => CompareSetRaiseProperty(ref _dialogResult, value, () => DialogResult);
		}

		/// <summary>
		/// Gets the ok button caption.
		/// </summary>
		/// <value>The ok button caption.</value>
		public string ConfirmButtonCaption
		{
			get => _confirmButtonCaption;
			private set => CompareSetRaiseProperty(ref _confirmButtonCaption, value, () => ConfirmButtonCaption);
		}

		/// <summary>
		/// Gets the cancel button caption.
		/// </summary>
		/// <value>The cancel button caption.</value>
		public string DeclineButtonCaption
		{
			get => _declineButtonCaption;
			private set => CompareSetRaiseProperty(ref _declineButtonCaption, value, () => DeclineButtonCaption);
		}

		public IOwsCommand ConfirmCommand { get; }

		#endregion

		#region Private members

		private void HandleCountDownTick(object sender, EventArgs e)
		{
			_countDownValue--;

			UpdateCountDownIndicator();

			// With an initial value of 0 or less, the first tick already expires the countdown,
			// one second after start, for example showing "(-1)" from 0.
			if (IsCountDownExpired())
			{
				HandleCountDownExpiration();
			}
		}

		private bool IsCountDownExpired()
		{
			return _countDownValue <= 0;
		}

		private void UpdateCountDownIndicator()
		{
			if (_dialogResultAfterCountdown)
			{
				// The result reads, for example, "Confirm (5)".
				ConfirmButtonCaption = $"{_initialConfirmButtonCaption} ({_countDownValue})";
			}
			else
			{
				DeclineButtonCaption = $"{_initialDeclineButtonCaption} ({_countDownValue})";
			}
		}

		private void HandleCountDownExpiration()
		{
			// Stopping before the result is set prevents further ticks from changing the caption
			// or the result again.
			_dispatcherTimer.Stop();
			DialogResult = _dialogResultAfterCountdown;
		}

		public void StartCountDown()
		{
			// Shows the starting count at once instead of after the first one-second interval.
			UpdateCountDownIndicator();
			_dispatcherTimer.Start();
		}

		public void Dispose()
		{
			_disposeableHandle.Dispose();
		}

		public static bool ShowModalAutoApplyAfterCountdown(string dialogTitle, string dialogMessage, string confirmButtonCaption, string declineButtonCaption, int initialCountdownValue, bool dialogResultAfterCountdown)
		{
			// Stays null if the constructor throws, which lets the finally block skip disposal.
			AutoApplyDialogViewModel viewModel = default;
			try
			{
				viewModel = new AutoApplyDialogViewModel(dialogTitle, dialogMessage, confirmButtonCaption, declineButtonCaption, initialCountdownValue, dialogResultAfterCountdown);

				var view = new AutoApplyDialog();
				view.DataContext = viewModel;

				viewModel.StartCountDown();

				var result = view.ShowDialog();

				// A null or false result from ShowDialog both count as declined.
				return result == true;
			}
			finally
			{
				viewModel?.Dispose();
			}
		}

		private void ConfirmImpl(object parameter)
		{
			// Confirming does not stop the timer; it keeps running until Dispose.
			DialogResult = true;
		}
		#endregion
	}
}
