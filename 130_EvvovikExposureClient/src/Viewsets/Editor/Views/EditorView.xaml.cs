using System.Windows.Controls;
using Evvovik.Exposure.Client.Viewsets.Editor.ViewModels;
using Evvovik.Exposure.Client.Viewsets.Enums;
using Evvovik.Exposure.Client.Viewsets.EventArgs;

namespace Evvovik.Exposure.Client.Viewsets.Editor.Views
{
    /// <summary>
    /// The template editor tool: shows the view of the editor's mode (locked, administration, or edit).
    /// </summary>
    public partial class EditorView : UserControl
    {
        public EditorView(EditorViewModel editorViewModel)
        {
            InitializeComponent();

            // Set before Load and ShowMode, because ShowMode reads ViewModel back from
            // DataContext.
            ViewModel = editorViewModel;
            editorViewModel.Load();
            ShowMode(editorViewModel.Mode);
            // Subscribed after the first ShowMode, so the initial mode is shown once. The view
            // model then holds a reference to this view.
            editorViewModel.ModeChanged += HandleModeChanged;
        }

        public EditorViewModel ViewModel
        {
            get => (EditorViewModel)DataContext;
            set => DataContext = value;
        }

        public bool CanClose()
        {
            return ViewModel.CanClose();
        }

        public void Close()
        {
            if (CanClose())
            {
                // When CanClose refuses, nothing is saved and nothing happens.
                ViewModel.SaveAndClose();
            }
        }

        private void HandleModeChanged(object sender, ModeChangedEventArgs e)
        {
            ShowMode(e.NewValue);
        }

        private void ShowMode(Mode mode)
        {
            switch (mode)
            {
                case Mode.Locked:
                    PART_ModeContent.Content = new LockedView { DataContext = new LockedViewModel(ViewModel, ViewModel.ChangeMode) };
                    break;
                case Mode.Administration:
                    PART_ModeContent.Content = new AdministrationView { DataContext = ViewModel };
                    break;
                // Creation, Edit and Copy share one view, bound to the selected template rather
                // than the whole view model.
                case Mode.Creation:
                case Mode.Edit:
                case Mode.Copy:
                    PART_ModeContent.Content = new EditView { DataContext = ViewModel.SelectedTemplate };
                    break;
                default:
                    // Any other mode leaves the area empty.
                    PART_ModeContent.Content = null;
                    break;
            }
        }
    }
}
