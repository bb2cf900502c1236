using System;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using Evvovik.Exposure.Client.Viewsets.Enums;
using Evvovik.Exposure.Client.Viewsets.EventArgs;
using Evvovik.Exposure.Common.Viewsets.Interfaces;

namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
    /// <summary>
    /// The viewset template editor: lists the templates (administration), lets one be edited, and stores
    /// the templates when the editor is closed. The editor is in one <see cref="Mode"/> at a time; each
    /// change is announced through <see cref="ModeChanged"/>.
    /// </summary>
    public sealed class EditorViewModel : ViewModelBase
    {
        private readonly ViewsetEditorAdapter _adapter;
        private readonly ILogger _logger;
        private Mode _mode = Mode.None;
        private ITemplateViewModel _selectedTemplate;
        private bool _isModified;
        private bool _isLoaded;

        public EditorViewModel(ViewsetEditorAdapter adapter, ILoggerService loggerService)
        {
            _adapter = adapter ?? throw new ArgumentNullException(nameof(adapter));
            _logger = loggerService.GetLogger(GetType());
            Templates = new ObservableCollection<ITemplateViewModel>();
        }

        /// <summary>Raised after <see cref="Mode"/> changed.</summary>
        internal event EventHandler<ModeChangedEventArgs> ModeChanged;

        public ObservableCollection<ITemplateViewModel> Templates { get; }

        public ITemplateViewModel SelectedTemplate
        {
            get => _selectedTemplate;
            set => CompareSetRaiseProperty(ref _selectedTemplate, value, () => SelectedTemplate);
        }

        public Mode Mode
        {
            get => _mode;
            private set
            {
                var oldValue = _mode;
                if (CompareSetRaiseProperty(ref _mode, value, () => Mode))
                {
                    ModeChanged?.Invoke(this, new ModeChangedEventArgs(oldValue, value));
                }
            }
        }

        /// <summary>True once a template was changed since the templates were loaded or saved.</summary>
        public bool IsModified
        {
            get => _isModified;
            private set => CompareSetRaiseProperty(ref _isModified, value, () => IsModified);
        }

        /// <summary>
        /// Loads the templates (once) and opens the administration.
        /// </summary>
        public void Load()
        {
            if (!_isLoaded)
            {
                Templates.Clear();
                foreach (var template in _adapter.LoadEditorTemplates())
                {
                    Templates.Add(template);
                }

                _isLoaded = true;
                _logger.Info($"Loaded {Templates.Count} viewset templates.");
            }

            SelectedTemplate = SelectedTemplate ?? Templates.FirstOrDefault();
            ChangeMode(Mode.Administration);
        }

        /// <summary>
        /// Switches the editor's mode. Editing needs a selected template that is no system template; a
        /// template is counted as changed as soon as it is opened for editing.
        /// </summary>
        public void ChangeMode(Mode mode)
        {
            if ((mode == Mode.Edit || mode == Mode.Delete) && (SelectedTemplate == null || SelectedTemplate.IsSystemTemplate))
            {
                _logger.Warn($"[ChangeMode] {mode} needs a selected user template; the mode stays {Mode}.");
                return;
            }

            if (mode == Mode.Delete)
            {
                Templates.Remove(SelectedTemplate);
                SelectedTemplate = Templates.FirstOrDefault();
                IsModified = true;
                mode = Mode.Administration;
            }
            else if (mode == Mode.Edit)
            {
                IsModified = true;
            }

            Mode = mode;
        }

        /// <summary>The editor can be closed unless a template is being edited, created or copied.</summary>
        public bool CanClose()
        {
            return Mode == Mode.None || Mode == Mode.Locked || Mode == Mode.Administration;
        }

        /// <summary>Stores changed templates and leaves the editor.</summary>
        public void SaveAndClose()
        {
            if (IsModified)
            {
                _adapter.SaveEditorTemplates(Templates);
                IsModified = false;
            }

            Mode = Mode.None;
        }
    }
}
