using System;
using System.ComponentModel;
using VelnoLin.Shell.Contracts.Settings;

namespace VelnoLin.Shell.Settings
{
    /// <summary>
    /// A settings page built from callbacks. The view is created when the page is reset (opened)
    /// and dropped when it is closed. Save and Reset leave the page unmodified.
    /// </summary>
    public class Content : IClosableContent, INotifyPropertyChanged
    {
        private readonly Func<object> _viewFactory;
        private readonly Action<IContent> _save;
        private readonly Action<IContent> _reset;
        private readonly Action<IContent> _close;

        private object _view;
        private bool _isModified;
        private string _validationError;
        private bool _isRestartRequired;

        /// <param name="viewFactory">Builds the page's view.</param>
        /// <param name="save">Stores the edited settings.</param>
        /// <param name="reset">Loads the stored settings into the page, dropping edits.</param>
        /// <param name="close">Called when the page is closed; may be null.</param>
        public Content(Func<object> viewFactory, Action<IContent> save, Action<IContent> reset, Action<IContent> close = null)
        {
            _viewFactory = viewFactory ?? throw new ArgumentNullException(nameof(viewFactory));
            _save = save;
            _reset = reset;
            _close = close;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object View => _view;

        public bool IsModified
        {
            get => _isModified;
            set
            {
                if (_isModified == value)
                {
                    return;
                }

                _isModified = value;
                RaisePropertyChanged(nameof(IsModified));
            }
        }

        public bool IsValid => string.IsNullOrEmpty(_validationError);

        public string ValidationError
        {
            get => _validationError;
            set
            {
                if (_validationError == value)
                {
                    return;
                }

                _validationError = value;
                RaisePropertyChanged(nameof(ValidationError));
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        public bool IsRestartRequired
        {
            get => _isRestartRequired;
            set
            {
                if (_isRestartRequired == value)
                {
                    return;
                }

                _isRestartRequired = value;
                RaisePropertyChanged(nameof(IsRestartRequired));
            }
        }

        public void Save()
        {
            _save?.Invoke(this);
            IsModified = false;
        }

        /// <summary>
        /// Creates the view if the page is not open, then loads the stored settings.
        /// </summary>
        public void Reset()
        {
            if (_view == null)
            {
                _view = _viewFactory();
                RaisePropertyChanged(nameof(View));
            }

            _reset?.Invoke(this);
            ValidationError = null;
            IsModified = false;
        }

        /// <summary>
        /// Drops the view and the unsaved edits.
        /// </summary>
        public void Close()
        {
            _close?.Invoke(this);
            _view = null;
            RaisePropertyChanged(nameof(View));
            ValidationError = null;
            IsModified = false;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
