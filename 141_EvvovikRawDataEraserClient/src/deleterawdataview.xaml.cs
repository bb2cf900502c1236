namespace Evvovik.RawDataEraser.Client
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;

	using VelnoLin.Infrastructure.Core.Assertions;
	using VelnoLin.Presentation.Common.Contracts;

	using Evvovik.RawDataEraser.Client.ViewInterfaces;
	using Evvovik.Sidexis.Business.Common.Contracts.Settings;
	using Evvovik.Sidexis.Services.Common.Contracts;

	/// <summary>
	/// The view representation for the raw data eraser module.
	/// </summary>
	public sealed partial class DeleteRawDataView : IDeleteRawDataView
	{
		private IDeleteRawDataViewModel _viewModel;
		/// <summary>
		/// Net count of Added minus Removed validation events shared by all four repeat-time boxes;
		/// RepeatTimeError is cleared only when it returns to zero, so a fix in one box does not
		/// hide an error still present in another.
		/// </summary>
		private int _errorCountForIRTime;
		/// <summary>
		/// Per-category count of active validation errors, keyed by EraserName; a category's Error
		/// is cleared only when its count drops to zero or below.
		/// </summary>
		private Dictionary<string, int> _inputPeriodErrors;


		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteRawDataView" /> class.
		/// </summary>
		public DeleteRawDataView()
		{
			this.InitializeComponent();
			this._errorCountForIRTime = 0;
			this._inputPeriodErrors = new Dictionary<string, int>();
		}

		/// <inheritdoc />
		public IDeleteRawDataViewModel ViewModel
		{
			get
			{
				return this._viewModel;
			}

			set
			{
				this.SetViewModel(value);
			}
		}

		/// <inheritdoc />
		public void ClearCache()
		{
			IDeleteRawDataViewModel viewModel = this.ViewModel;
			if (viewModel == null)
			{
				return;
			}

			viewModel.ClearCache();
		}

		/// <inheritdoc />
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs args)
		{
			base.OnIsKeyboardFocusWithinChanged(args);
			IDeleteRawDataViewModel viewModel = this.ViewModel;
			if (viewModel == null)
			{
				return;
			}

			viewModel.ValidateAndUpdate();
		}

		/// <summary>
		/// Clears the displayed notification after 4 seconds.
		/// </summary>
		private void NotificationTimer()
		{
			// Runs on a worker thread started per click, so the UI is not blocked; a second click
			// within 4 seconds starts another timer, and the first one to finish clears the newer
			// notification early.
			Thread.Sleep(4000);
			this.ViewModel.GlobalInfoString = string.Empty;
		}

		/// <summary>
		/// Handles the visibility of the input boxes, the deletion options and export path depending on the selected frequency.
		/// </summary>
		private void ShowSpecificOptions()
		{
			// While any repeat-time box still has an error, the schedule boxes keep their current
			// visibility so the box holding the invalid input stays shown.
			if (this._errorCountForIRTime > 0)
			{
				return;
			}

			if (this.ViewModel.Frequency == DeletionInterval.Weekly)
			{
				this._scheduleBoxDaily.Visibility = Visibility.Collapsed;
				this._scheduleBoxWeekly.Visibility = Visibility.Visible;
				this._scheduleBoxMonthly.Visibility = Visibility.Collapsed;
				this._rescueExportPanel.Visibility = Visibility.Visible;
				this._rightMainGrid.IsEnabled = true;
			}
			else if (this.ViewModel.Frequency == DeletionInterval.Daily)
			{
				this._scheduleBoxDaily.Visibility = Visibility.Visible;
				this._scheduleBoxWeekly.Visibility = Visibility.Collapsed;
				this._scheduleBoxMonthly.Visibility = Visibility.Collapsed;
				this._rescueExportPanel.Visibility = Visibility.Visible;
				this._rightMainGrid.IsEnabled = true;
			}
			else if (this.ViewModel.Frequency == DeletionInterval.Monthly)
			{
				this._scheduleBoxDaily.Visibility = Visibility.Collapsed;
				this._scheduleBoxWeekly.Visibility = Visibility.Collapsed;
				this._scheduleBoxMonthly.Visibility = Visibility.Visible;
				this._rescueExportPanel.Visibility = Visibility.Visible;
				this._rightMainGrid.IsEnabled = true;
			}
			else
			{
				// Any other frequency hides all schedule boxes while the export panel and category
				// list stay available.
				this._scheduleBoxDaily.Visibility = Visibility.Collapsed;
				this._scheduleBoxWeekly.Visibility = Visibility.Collapsed;
				this._scheduleBoxMonthly.Visibility = Visibility.Collapsed;
				this._rescueExportPanel.Visibility = Visibility.Visible;
				this._rightMainGrid.IsEnabled = true;
			}
		}


		/// <summary>
		/// Called when IsVisibleProperty changed.
		/// Calls LoadConfiguration if the value is true.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">Event args.</param>
		private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			if ((bool)args.NewValue)
			{
				this.ViewModel.LoadConfiguration();
				// Set again after loading so the bindings read the freshly loaded configuration.
				this.DataContext = this.ViewModel;
			}
		}

		/// <summary>
		/// Updates the displayed options when the frequency of the view model changes.
		/// </summary>
		/// <param name="sender">The view model that raised the event.</param>
		/// <param name="args">The given arguments.</param>
		private void HandleDeleteRawDataViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			// Only Frequency changes affect which schedule box is shown; other properties are
			// ignored.
			if (sender != null)
			{
				if (args?.PropertyName == nameof(IDeleteRawDataViewModel.Frequency))
				{
					this.ShowSpecificOptions();
				}
			}
		}

		/// <summary>
		/// Handler called when Delete Now button is clicked.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="args">The event args.</param>
		private void HandleDeleteNowClick(object sender, RoutedEventArgs args)
		{
			var button = sender as Button;
			var categoryViewModel = button?.CommandParameter as RawDataCategoryDatagramViewModel;

			if (categoryViewModel != null)
			{
				// The category is passed as the button's CommandParameter bound to the row item;
				// clicks without one do nothing.
				this.ViewModel.DeleteRawDataNow(categoryViewModel.Guid);
				this.ViewModel.GlobalInfoString = Evvovik.RawDataEraser.Resources.Properties.Resources.Config_DeleteRawDataDeleteNotification;
				Thread t = new Thread(this.NotificationTimer);
				t.Start();
			}
		}

		/// <summary>
		/// Handler called for the validation error event of the Input repeat time text box.
		/// Counts the error occurences to ensure the error is only removed from the model, if the textbox is valid.
		/// </summary>
		/// <param name="sender">The textbox on which the event was triggered.</param>
		/// <param name="args">The event args of the occured error.</param>
		private void HandleInputRepeatTimeOnError(object sender, ValidationErrorEventArgs args)
		{
			if (args.Action == ValidationErrorEventAction.Removed)
			{
				this._errorCountForIRTime--;
				if (this._errorCountForIRTime == 0)
				{
					this.ViewModel.RepeatTimeError = null;
				}
			}
			else
			{
				string prefix = Evvovik.RawDataEraser.Resources.Properties.Resources.ErrorPrefix;
				var error = args.Error.ErrorContent;

				if (error != null)
				{
					string message = error.ToString();
					if (string.IsNullOrWhiteSpace(message))
					{
						// A blank message would show an empty error, so the prefix plus the text
						// of the daily box is shown instead, even when the failing box is the
						// weekly or monthly one.
						this.ViewModel.RepeatTimeError = prefix + this.txtInputRepeatTime.Text;
					}
					else
					{
						this.ViewModel.RepeatTimeError = message;
					}
				}
				else if (args.Error.Exception != null)
				{
					this.ViewModel.RepeatTimeError = args.Error.Exception.Message;
				}
				else
				{
					this.ViewModel.RepeatTimeError = prefix + this.txtInputRepeatTime.Text;
				}

				// Incremented after the message is set, for every Added event, so each later
				// Removed event balances exactly one Added.
				this._errorCountForIRTime++;
			}
		}

		/// <summary>
		/// Handler called for the validation error event of the Input effective period in days text boxes.
		/// </summary>
		/// <param name="sender">The textbox on which the event was triggered.</param>
		/// <param name="args">The event args of the occured error.</param>
		private void HandleInputEffectivePeriodInDaysOnError(object sender, ValidationErrorEventArgs args)
		{
			var textbox = sender as TextBox;
			var categoryViewModel = textbox?.DataContext as RawDataCategoryDatagramViewModel;

			if (categoryViewModel != null)
			{
				string errorMessage = null;

				if (args.Action == ValidationErrorEventAction.Added)
				{
					// Unlike the repeat-time handler, ErrorContent is not checked for null here.
					errorMessage = args.Error.ErrorContent.ToString();
					categoryViewModel.Error = errorMessage;

					if (!this._inputPeriodErrors.ContainsKey(categoryViewModel.EraserName))
					{
						this._inputPeriodErrors.Add(categoryViewModel.EraserName, 1);
					}
					else
					{
						this._inputPeriodErrors[categoryViewModel.EraserName]++;
					}
				}
				else
				{
					if (args.Action == ValidationErrorEventAction.Removed)
					{
						// A Removed event for a name never counted is ignored, so the count cannot
						// go negative from that path.
						if (this._inputPeriodErrors.ContainsKey(categoryViewModel.EraserName))
						{
							this._inputPeriodErrors[categoryViewModel.EraserName]--;
							if (this._inputPeriodErrors[categoryViewModel.EraserName] <= 0)
							{
								categoryViewModel.Error = null;
							}
						}
					}
				}

				// Runs after every Added or Removed event so the view model sees the current
				// per-category errors.
				this.ViewModel.ValidateAndUpdate();
			}
		}

		private void HandleDeleteRawMediaPathIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			// Validates only when the export path grid becomes enabled, that is when the export
			// checkbox is checked.
			if ((bool)args.NewValue)
			{
				this.ViewModel.ValidateAndUpdate();
			}
		}

		private void SetViewModel(IDeleteRawDataViewModel value)
		{
			// The setter rejects null, so ViewModel is only null before the first assignment;
			// ClearCache and focus handling check for that case.
			VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(value, () => value);
			this._viewModel = value;
			// The handler is attached on every assignment and never detached from a previous view
			// model.
			this._viewModel.PropertyChanged += this.HandleDeleteRawDataViewModelPropertyChanged;
			this.DataContext = value;
			// Reset after DataContext is set so the bound controls show the reset values.
			this._viewModel.ResetValues();
		}
	}
}
