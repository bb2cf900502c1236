/*
 * A WPF dialog that asks for a new preset title and checks it through IDataErrorInfo. The
 * constructor puts the initial title in the text box with the caret at its end. The indexer tests
 * PresetTitle for being blank, already taken or longer than 64 characters, records failures in the
 * error list and switches IsValid, which raises PropertyChanged. The Apply and Cancel handlers set
 * DialogResult to true or false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;

namespace Evvovik.TransferFunctionEditor.Views
{
    /// <summary>
    ///     Interaktionslogik für NewPresetDialog.xaml
    /// </summary>
    public partial class NewPresetDialog : Window, IDataErrorInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// Compared with List.Contains, so matching is exact and case-sensitive: "Bone" and "bone"
        /// count as different titles.
        /// </summary>
        private readonly List<string> _takenPresetTitles;
        /// <summary>
        /// The three messages are looked up once here and returned by the indexer when a check
        /// fails.
        /// </summary>
        private readonly string _errorTitleTooLong;
        private readonly string _errorDuplicateTitle;
        private readonly string _errorTitleEmpty;
        private string _saveButtonText;
        private string _cancelButtonText;
        /// <summary>
        /// Gets the property name added on each failed check and is cleared when the title passes;
        /// HasErrors only looks at its count.
        /// </summary>
        private List<string> _errorList;
        private bool _isValid;
        private string _presetTitle;

        public NewPresetDialog(string initialTitle, List<string> takenPresetTitles)
        {
            _takenPresetTitles = takenPresetTitles;

            _errorTitleTooLong = Evvovik.TransferFunctionEditor.Resources.Properties.Resources.PresetTitleErrorTooLong;
            _errorDuplicateTitle = Evvovik.TransferFunctionEditor.Resources.Properties.Resources.PresetTitleErrorDuplicate;
            _errorTitleEmpty = Evvovik.TransferFunctionEditor.Resources.Properties.Resources.PresetTitleErrorEmpty;

            _saveButtonText = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_Save;
            _cancelButtonText = Evvovik.Sidexis.Common.Resources.Properties.Resources.Label_Cancel;
            _errorList = new List<string>();

            // Must run before the text box is used, since it creates _presetTitleTextBox.
            InitializeComponent();

            _presetTitleTextBox.Text = initialTitle;
            // With the initial title "Default" (length 7), the caret goes to index 7, after the
            // last character.
            _presetTitleTextBox.CaretIndex = _presetTitleTextBox.Text.Length;
        }

        public string PresetTitle { get => _presetTitle; set => _presetTitle = value; }

        public string SaveButtonText
        {
          get => _saveButtonText;
          set
          {
            if (!(_saveButtonText != value))
                return;
            _saveButtonText = value;
            OnPropertyChanged(nameof (SaveButtonText));
          }
        }

        public string CancelButtonText
        {
          get => _cancelButtonText;
          set
          {
            if (_cancelButtonText == value)
              return;
            _cancelButtonText = value;
            OnPropertyChanged(nameof (CancelButtonText));
          }
        }

        public bool HasErrors => _errorList.Count > 0;

        public bool IsValid
        {
          get => _isValid;
          set
          {
            if (_isValid == value)
              return;
            _isValid = value;
            RaisePropertyChanged(nameof (IsValid));
          }
        }

        /// <summary>
        /// Fixed text, whatever the current validation state.
        /// </summary>
        public string Error => "Preset Title Invalid error!";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The checks run in order and the first failure wins: "   " gives the empty message, and
        /// an unused 70-character title gives the too-long message. A null result means no error,
        /// and any other column name returns null without touching IsValid or the list.
        /// </summary>
        public string this[string columnName]
        {
          get
          {
            if (columnName.Equals("PresetTitle"))
            {
              if (string.IsNullOrWhiteSpace(PresetTitle))
              {
                _errorList.Add("PresetTitle");
                IsValid = false;
                return _errorTitleEmpty;
              }
              if (PresetTitleIsAlreadyTaken(PresetTitle))
              {
                _errorList.Add("PresetTitle");
                IsValid = false;
                return _errorDuplicateTitle;
              }
              if (PresetTitle.Length > 64)
              {
                _errorList.Add("PresetTitle");
                IsValid = false;
                return _errorTitleTooLong;
              }
              // A passing title clears the whole list, dropping every earlier failure.
              _errorList.Clear();
              IsValid = true;
            }
            return null;
          }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
          // Copying the handler to a local means a listener removed between the null test and the
          // call cannot cause a null call.
          PropertyChangedEventHandler propertyChanged = PropertyChanged;
          if (propertyChanged == null)
            return;
          propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
          PropertyChangedEventHandler propertyChanged = PropertyChanged;
          if (propertyChanged == null)
            return;
          propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        private void ApplyButton_OnClick(object sender, RoutedEventArgs e) => DialogResult = new bool?(true);

        private void CancelButton_OnClick(object sender, RoutedEventArgs e) => DialogResult = new bool?(false);

        /// <summary>
        /// Used by the indexer's duplicate check.
        /// </summary>
        private bool PresetTitleIsAlreadyTaken(string newPresetTitle) => _takenPresetTitles.Contains(newPresetTitle);
    }
}
