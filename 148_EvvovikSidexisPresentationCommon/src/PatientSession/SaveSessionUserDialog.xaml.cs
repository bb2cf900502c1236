namespace Evvovik.Sidexis.Presentation.Common.PatientSession
{
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Presentation.Common.Commands;
    using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
    using Evvovik.Sidexis.Common.Resources.Properties;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    ///     Interaction logic for <see cref="SaveSessionUserDialog" />.
    /// </summary>
    public sealed partial class SaveSessionUserDialog : UserControl, INotifyPropertyChanged
    {
        private readonly Func<string, bool> _preCheckIsSessionTitleUnique;
        private readonly Func<string, bool> _isSessionTitleUnique;
        private readonly Func<string, bool> _isSessionLockedOnAnotherStation;
        private readonly Func<bool> _isSessionSavedByOtherStation;
        private readonly string _overWriteString;
        private readonly string _saveString;
        private readonly string _longTextHint;
        private readonly string _overwriteHint;
        private readonly string _cancelRestoreString;
        private readonly string _originalTitle;
        private readonly string _noTextHint;

        /// <summary>
        ///     Is invoked to programmatically close the save session user dialog.
        /// </summary>
        private Action? _closeDialog;

        /// <summary>
        ///     Backs the title property.
        /// </summary>
        private string _title;

        /// <summary>
        ///     Backs the save button text property.
        /// </summary>
        private string? _saveButtonText;

        /// <summary>
        ///     Backs the overwrite hint visibility property.
        /// </summary>
        private Visibility _overwriteHintVisibility = Visibility.Collapsed;

        /// <summary>
        ///     Defines whether the save session user dialog is in its initial state or not.
        /// </summary>
        private bool _isInitial;

        /// <summary>
        ///     Backs the hint text property.
        /// </summary>
        private string? _hintText;

        /// <summary>
        ///     Backs the icon brush cancel button.
        /// </summary>
        private DrawingBrush? _iconBrushCancelButton;

        /// <summary>
        ///     Holds the overwrite existing hint.
        /// </summary>
        private string? _overwriteExistingHint;

        /// <summary>
        ///     Contains hint string.
        /// </summary>
        private string? _savedOnOtherStationHint;

        /// <summary>
        ///     Backs the current session title property.
        /// </summary>
        private string? _currentSessionTitle;

        /// <summary>
        ///     Event that is triggered when a property value changed.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        ///     Gets the save command.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        ///     Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        ///     Gets the cancel restore command.
        /// </summary>
        public ICommand CancelRestoreCommand { get; }

        /// <summary>
        ///     Gets the result information of the save session user dialog.
        /// </summary>
        public SaveSessionDialogResult Result { get; private set; } = null!;

        /// <summary>
        ///     Gets or sets the title of the session.
        /// </summary>
        public string Title
        {
            get => this._title;
            set
            {
                if (this._title == value)
                {
                    return;
                }

                this._title = value;

                // Any edit leaves the initial state, so a duplicate title typed by the user shows
                // the overwrite hint, while the untouched starting title does not.
                this._isInitial = false;

                this.OnPropertyChanged();

                // Re-evaluates the button text and hint visibility on every keystroke, because the
                // XAML binds Title with UpdateSourceTrigger=PropertyChanged.
                this.SetSaveButtonText();
            }
        }

        /// <summary>
        ///     Gets the brush for the cancel desktop button.
        /// </summary>
        public DrawingBrush? IconBrushCancelButton
        {
            get => this._iconBrushCancelButton;
            private set
            {
                if (this._iconBrushCancelButton == value)
                {
                    return;
                }

                this._iconBrushCancelButton = value;

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets the hint text.
        /// </summary>
        public string? HintText
        {
            get => this._hintText;
            private set
            {
                if (this._hintText == value)
                {
                    return;
                }

                this._hintText = value;

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets the overwrite hint visibility.
        /// </summary>
        public Visibility OverwriteHintVisibility
        {
            get => this._overwriteHintVisibility;
            private set
            {
                // The hint text is recomputed on every assignment, even when visibility does not
                // change, so it always tracks the current title. The order is a priority: an empty
                // title gives the no-name hint, a title over 350 characters the length hint,
                // otherwise the overwrite hint; a saved-elsewhere or locked session then replaces
                // that text.
                if (string.IsNullOrWhiteSpace(this.Title))
                {
                    this.HintText = this._noTextHint;
                }
                else
                {
                    this.HintText = this.IsSessionTitleTooLong() ? this._longTextHint : this._overwriteHint;
                }

                // The saved-elsewhere hint applies only while the title still equals the session's
                // current title; a different title falls through to the lock check.
                if (this._isSessionSavedByOtherStation.Invoke() && this.Title == this._currentSessionTitle)
                {
                    this.HintText = this._savedOnOtherStationHint;
                }
                else if (this._isSessionLockedOnAnotherStation.Invoke(this.Title))
                {
                    this.HintText = this._overwriteExistingHint;
                }

                // The equality check comes after the hint update on purpose, so an unchanged
                // visibility still refreshes HintText.
                if (this._overwriteHintVisibility == value)
                {
                    return;
                }

                this._overwriteHintVisibility = value;

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets the cancel restore visibility.
        /// </summary>
        public Visibility CancelRestoreVisibility { get; private set; }

        /// <summary>
        ///     Gets the cancel button string
        /// </summary>
        public string? CancelButtonString { get; private set; }

        /// <summary>
        ///     Gets the cancel restore button string.
        /// </summary>
        public string CancelRestoreButtonString => this._cancelRestoreString;

        /// <summary>
        ///     Gets the save button text property.
        /// </summary>
        public string? SaveButtonText
        {
            get => this._saveButtonText;
            private set
            {
                if (this._saveButtonText == value)
                {
                    return;
                }

                this._saveButtonText = value;

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Defines a callback method that should be invoked to close the dialog programmatically.
        /// </summary>
        public void SetCloseDialogAction(Action action)
        {
            Assertion.NotNull(action, () => action);
            this._closeDialog = action;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SaveSessionUserDialog" /> class.
        /// </summary>
        public SaveSessionUserDialog(SaveSessionDialogMode dialogMode, string currentTitle, string currentSessionTitle, bool isSaveAs,
            Func<string, bool> preCheckIsSessionTitleUnique,
            Func<string, bool> isSessionTitleUnique,
            Func<bool> isSessionSavedByOtherStation,
            Func<string, bool> isSessionLockedOnAnotherStation)
        {
            Assertion.NotNull(preCheckIsSessionTitleUnique, () => preCheckIsSessionTitleUnique);
            Assertion.NotNull(isSessionTitleUnique, () => isSessionTitleUnique);
            Assertion.NotNull(isSessionSavedByOtherStation, () => isSessionSavedByOtherStation);
            Assertion.NotNull(isSessionLockedOnAnotherStation, () => isSessionLockedOnAnotherStation);

            this._preCheckIsSessionTitleUnique = preCheckIsSessionTitleUnique;
            this._isSessionTitleUnique = isSessionTitleUnique;
            this._isSessionSavedByOtherStation = isSessionSavedByOtherStation;
            this._isSessionLockedOnAnotherStation = isSessionLockedOnAnotherStation;
            this._currentSessionTitle = currentSessionTitle;

            this.SaveCommand = new OwsUICommand(this.ExecuteSaveCommand, this.CanExecuteSaveCommand);
            this.CancelCommand = new OwsUICommand(this.ExecuteCancelCommand);
            this.CancelRestoreCommand = new OwsUICommand(this.ExecuteCancelRestoreCommand);

            this._overWriteString = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_Overwrite;
            this._saveString = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_Save;
            this._overwriteHint = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_OverwriteHint;
            this._savedOnOtherStationHint = Evvovik.Sidexis.Common.Resources.Properties.Resources.ToolTip_SessionCannotBeSavedDueToSaveAtOtherStation;
            this._overwriteExistingHint = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_OverwriteHintLock;
            this._longTextHint = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_LongTextHint;
            this._noTextHint = Evvovik.Sidexis.Common.Resources.Properties.Resources.SaveSession_NoSessionNameHint;
            this._cancelRestoreString = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_CancelRestore;
            // A null title becomes empty, so Title.Length and the whitespace checks never see
            // null.
            this._originalTitle = currentTitle ?? string.Empty;
            this._title = this._originalTitle;
            // Marks the starting title as untouched, so a non-unique starting title offers
            // Overwrite without showing the hint yet.
            this._isInitial = true;

            // Sets an initial button text for the save-as case; SetSaveButtonText below may
            // replace it when the title passes the uniqueness pre-check.
            this.SaveButtonText = isSaveAs ? this._overWriteString : this._saveString;

            // Runs before InitializeComponent, so the cancel texts, icon and restore visibility
            // exist when the bindings first read them. CancelRestoreVisibility and
            // CancelButtonString raise no change notification, so they must be set here and not
            // later.
            this.BuildUpSaveSessionDialog(dialogMode);

            this.SetSaveButtonText();

            this.InitializeComponent();
        }

        private void BuildUpSaveSessionDialog(SaveSessionDialogMode dialogMode)
        {
            switch (dialogMode)
            {
                case SaveSessionDialogMode.OnAppCloseDialog:
                    this.CancelButtonString = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_Discard;
                    this.CancelRestoreVisibility = Visibility.Collapsed;
                    // TryFindResource returns null when the key is absent, and without an
                    // Application the brush stays null; the cancel button then shows no icon.
                    this.IconBrushCancelButton = Application.Current?.TryFindResource("UIControls_IconDelete") as DrawingBrush;
                    break;
                // Only the revert mode shows the cancel-restore button.
                case SaveSessionDialogMode.OnRevertDialog:
                    this.CancelButtonString = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_Discard;
                    this.CancelRestoreVisibility = Visibility.Visible;
                    this.IconBrushCancelButton = Application.Current?.TryFindResource("UIControls_IconDelete") as DrawingBrush;
                    break;
                case SaveSessionDialogMode.NormalRenameDialog:
                    this.CancelButtonString = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_Cancel;
                    this.CancelRestoreVisibility = Visibility.Collapsed;
                    this.IconBrushCancelButton = Application.Current?.TryFindResource("UIControls_IconCancel") as DrawingBrush;
                    break;
                default:
                    this.CancelButtonString = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_Cancel;
                    this.CancelRestoreVisibility = Visibility.Collapsed;
                    this.IconBrushCancelButton = Application.Current?.TryFindResource("UIControls_IconCancel") as DrawingBrush;
                    break;
            }
        }

        /// <summary>
        ///     Checks if the title of the session is too long for the session view.
        /// </summary>
        private bool IsSessionTitleTooLong()
        {
            // Titles of 351 or more characters are rejected; 350 is still accepted.
            return this.Title.Length > 350;
        }

        /// <summary>
        ///     Sets the save button text and the overwrite hint visibility depending on the title.
        /// </summary>
        private void SetSaveButtonText()
        {
            // The checks go from most to least blocking. A title that is too long or saved
            // elsewhere returns early and keeps the current button text.
            if (this.IsSessionTitleTooLong())
            {
                this.OverwriteHintVisibility = Visibility.Visible;
                return;
            }

            if (this.Title == this._currentSessionTitle && this._isSessionSavedByOtherStation.Invoke())
            {
                this.OverwriteHintVisibility = Visibility.Visible;
                return;
            }

            // This pre-check only decides the button text and hint. ExecuteSaveCommand asks the
            // separate uniqueness callback before saving.
            if (this._preCheckIsSessionTitleUnique.Invoke(this.Title))
            {
                this.SaveButtonText = this._saveString;
                this.OverwriteHintVisibility = Visibility.Collapsed;
            }
            else
            {
                this.SaveButtonText = this._overWriteString;
                // In the initial state the Overwrite text is shown without the warning row.
                this.OverwriteHintVisibility = this._isInitial ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        ///     Checks the condition for the save command.
        /// </summary>
        private bool CanExecuteSaveCommand()
        {
            if (string.IsNullOrWhiteSpace(this.Title))
            {
                return false;
            }

            if (this.IsSessionTitleTooLong())
            {
                return false;
            }

            // A title locked at another station can never be saved, not even as an overwrite.
            if (this._isSessionLockedOnAnotherStation.Invoke(this.Title))
            {
                return false;
            }

            if (!this._isSessionSavedByOtherStation.Invoke())
            {
                return true;
            }

            // When the session was saved at another station, saving is blocked only under its
            // current title; a new title is allowed.
            return this.Title != this._currentSessionTitle;
        }

        /// <summary>
        ///     Confirms execution for current save session user dialog.
        /// </summary>
        private void ConfirmExecution(bool overwrite = false)
        {
            this.Result = new SaveSessionDialogResult(true, false, this.Title, overwrite);
            // The close action may be null if SetCloseDialogAction was never called. In that case
            // Result is still set but the dialog stays open.
            this._closeDialog?.Invoke();
        }

        /// <summary>
        ///     Negates execution for current save session user dialog.
        /// </summary>
        private void NegateExecution(bool setCancellationRequest)
        {
            // Every negative result has no title and no overwrite. Only the cancel-restore path
            // sets the cancellation request.
            this.Result = new SaveSessionDialogResult(false, setCancellationRequest, null, false);
            this._closeDialog?.Invoke();
        }

        /// <summary>
        ///     Executes the save command.
        /// </summary>
        private void ExecuteSaveCommand()
        {
            // Repeats the CanExecute rules, because the command can still be invoked when the
            // button's enabled state is out of date.
            if (!this.CanExecuteSaveCommand())
            {
                return;
            }

            // Handles the execution concerning the max character size for a session title.
            if (this.IsSessionTitleTooLong())
            {
                this.OverwriteHintVisibility = Visibility.Visible;
                // Assigns the value it already holds, so the setter returns without notifying.
                this.SaveButtonText = this._saveButtonText;
                return;
            }

            // Handles the execution if a new title is entered that doesn't exist yet.
            if (this._isSessionTitleUnique.Invoke(this.Title))
            {
                // A unique title is saved right away with overwrite set to false.
                this.ConfirmExecution(false);
                return;
            }

            // Handles the execution if overwriting the existing session was already offered.
            if (this.SaveButtonText == this._overWriteString)
            {
                this.ConfirmExecution(true);
                return;
            }

            // Offers overwriting for an already existing title.
            this.SaveButtonText = this._overWriteString;
            this.OverwriteHintVisibility = Visibility.Visible;
        }

        /// <summary>
        ///     Executes the cancel command.
        /// </summary>
        private void ExecuteCancelCommand()
        {
            this.NegateExecution(false);
        }

        /// <summary>
        ///     Executes cancel restore command.
        /// </summary>
        private void ExecuteCancelRestoreCommand()
        {
            this.NegateExecution(true);
        }

        /// <summary>
        ///     Raises a PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Property that is changed.</param>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
