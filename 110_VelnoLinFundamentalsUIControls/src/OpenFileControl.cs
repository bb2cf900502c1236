using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace VelnoLin.Fundamentals.UI.Controls {
    /// <summary>
    /// Shows the standard open-file dialog one timer tick after Launch, passes its settings to it,
    /// copies the results back and reports the dialog result to the caller's callback.
    /// </summary>
    public class OpenFileControl : ContentControl {
        public static readonly DependencyProperty DefaultExtProperty = DependencyProperty.Register("DefaultExt", typeof(string), typeof(OpenFileControl));

        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(OpenFileControl));

        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(OpenFileControl));

        public static readonly DependencyProperty InitialDirectoryProperty = DependencyProperty.Register("InitialDirectory", typeof(string), typeof(OpenFileControl));

        public static readonly DependencyProperty OpenFileProperty =
            DependencyProperty.Register("OpenFile", typeof(Stream), typeof(OpenFileControl));

        public static readonly DependencyProperty OpenFilesProperty = DependencyProperty.Register("OpenFiles", typeof(Stream[]), typeof(OpenFileControl));

        /// <summary>
        /// Registered as Window although the property is typed object. Setting a value that is not
        /// a Window makes SetValue throw.
        /// </summary>
        public static readonly DependencyProperty OwnerProperty = DependencyProperty.Register("Owner", typeof(Window), typeof(OpenFileControl));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(OpenFileControl));

        private System.Windows.Threading.DispatcherTimer _loadTimer;
        private Action<bool?> _onReady;
        private List<string> _fileNames;
        private bool _addExtension;
        private bool _multiselect;

        /// <summary>
        /// Gets or set a string representing a file type that must be added to filename if not specified by use (Zero-length string imples unused)
        /// </summary>
        public string DefaultExt {
            get => (string)GetValue(DefaultExtProperty);
            set => SetValue(DefaultExtProperty, value);
        }

        /// <summary>
        /// Gets or sets a string representing the default filename for the file dialog box
        /// </summary>
        public string FileName {
            get => (string)GetValue(FileNameProperty);
            set => SetValue(FileNameProperty, value);
        }

        /// <summary>
        /// Gets the filenames of all selected files in the file dialog box
        /// </summary>
        public List<string> FileNames {
            get => _fileNames;
            private set => _fileNames = value;
        }

        /// <summary>
        /// Gets or sets a string representing the filter that determines what types of files are displayed from the dialog box
        /// </summary>
        public string Filter {
            get => (string)GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        /// <summary>
        /// Gets or sets a string representing user's selected directory
        /// </summary>
        public string InitialDirectory {
            get => (string)GetValue(InitialDirectoryProperty);
            set => SetValue(InitialDirectoryProperty, value);
        }

        /// <summary>
        /// Gets or sets parent owner of dialog box, typically the instance of window
        /// </summary>
        public object Owner {
            get => GetValue(OwnerProperty);
            set {
                SetValue(OwnerProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a title for the dialog box, in the title bar of dialog box
        /// </summary>
        public string Title {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool AddExtension {
            get => _addExtension;
            set {
                _addExtension = value;
            }
        }

        /// <summary>
        /// Gets or sets bool representing if user is permitted to select more than one file
        /// </summary>
        public bool Multiselect {
            get => _multiselect;
            set {
                _multiselect = value;
            }
        }

        /// <summary>
        /// Gets or sets bool representing if a warning is shown when user selects a file that does not exist
        /// </summary>
        public bool CheckFileExists { get; set; }

        /// <summary>
        /// Gets or sets bool representing if a warning is shown when user selects a file that has an invalid path
        /// </summary>
        public bool CheckPathExists { get; set; }

        /// <summary>
        /// Gets or sets bool representing if the read-only check box is shown in the dialog box
        /// </summary>
        public bool ShowReadOnly { get; set; }

        /// <summary>
        /// Gets or sets bool representing if the dialog box accepts only valid file names
        /// </summary>
        public bool ValidateNames { get; set; }

        /// <summary>
        /// Replaces any callback stored by an earlier call. Only the latest callback receives the
        /// result.
        /// </summary>
        public void Launch(Action<bool?> onReady) {
            _onReady = onReady;
            
            _loadTimer.Tick += _loadTimer_Tick;
            _loadTimer.Start();
        }

        /// <summary>
        /// The timer is stopped and the handler removed before the dialog opens, so one Launch
        /// shows one dialog, even though ShowDialog keeps the message loop running and the timer
        /// could tick again.
        /// </summary>
        private void _loadTimer_Tick(object sender, EventArgs e) {
            _loadTimer.Stop();
            _loadTimer.Tick -= _loadTimer_Tick;

            WrapMicrosoftWin32OpenFileDialog();
        }

        private void WrapMicrosoftWin32OpenFileDialog() {

            var dialog = new OpenFileDialog();

            // OpenFileDialog throws ArgumentException when the filter is not in
            // "description|pattern" pairs, so a malformed Filter fails here before the dialog
            // opens.
            dialog.Filter = Filter;
            dialog.DefaultExt = DefaultExt;
            dialog.InitialDirectory = InitialDirectory;
            dialog.FileName = FileName;
            dialog.Title = Title;
            // With Multiselect false, FileNames holds at most one entry, the same as FileName.
            dialog.Multiselect = Multiselect;
            dialog.CheckFileExists = CheckFileExists;
            dialog.CheckPathExists = CheckPathExists;
            dialog.ShowReadOnly = ShowReadOnly;
            dialog.ValidateNames = ValidateNames;

            bool? result;
            // A null Owner, or an Owner that is not a Window, opens the dialog without an owner
            // window.
            if (Owner == default)
                result = dialog.ShowDialog();
            else if(Owner is Window window)
                result = dialog.ShowDialog(window);
            else result = dialog.ShowDialog();

            // Values are copied back whatever the result, so a cancelled dialog still overwrites
            // these properties with what the dialog held.
            Filter = dialog.Filter;
            DefaultExt = dialog.DefaultExt;
            InitialDirectory = dialog.InitialDirectory;
            Title = dialog.Title;
            FileName = dialog.FileName;
            // FileNames stays null until a dialog has been shown. After a cancel it holds whatever
            // the dialog reports, which can be an empty list.
            FileNames = dialog.FileNames.ToList();

            // The callback gets true when the user confirms a selection and false on cancel. If no
            // callback was given, nothing is reported.
            _onReady?.Invoke(result);
        }
    }
}
